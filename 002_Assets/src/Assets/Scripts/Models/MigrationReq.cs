/*
 * Request body pairing a migration id with a password, both set by the constructor.
 */
using System;

[Serializable]
public class MigrationReq
{
    public string migrationId;
    public string password;

    public MigrationReq(string migrationId, string password)
    {
        this.migrationId = migrationId;
        this.password = password;
    }
}
