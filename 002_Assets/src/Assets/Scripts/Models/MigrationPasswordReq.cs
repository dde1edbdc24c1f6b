/*
 * Request body holding a password, set by its constructor.
 */
using System;

[Serializable]
public class MigrationPasswordReq
{
    public string password;

    public MigrationPasswordReq(string password)
    {
        this.password = password;
    }
}
