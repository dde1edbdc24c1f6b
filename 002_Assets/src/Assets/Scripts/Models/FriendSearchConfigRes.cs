/*
 * Response carrying one FriendSearchConfigModel beside the inherited header and maintenance
 * fields.
 */
using System;

[Serializable]
public class FriendSearchConfigRes : BaseMsgPackDataRes
{
    public FriendSearchConfigModel searchConfig;
}
