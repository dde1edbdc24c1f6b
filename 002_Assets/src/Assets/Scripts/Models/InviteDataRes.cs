/*
 * Response carrying one InviteDataModel beside the inherited header and maintenance fields.
 */
using System;

[Serializable]
public class InviteDataRes : BaseMsgPackDataRes
{
    public InviteDataModel inviteData;
}
