/*
 * Response carrying one MigrationInfoModel beside the inherited header and maintenance fields.
 */
using System;

[Serializable]
public class MigrationInfoRes : BaseMsgPackDataRes
{
    public MigrationInfoModel migrationInfo;
}
