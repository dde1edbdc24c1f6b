/*
 * Request body holding one invite id, set by its constructor.
 */
using System;

[Serializable]
public class InviteIdReq
{
    public string inviteId;

    public InviteIdReq(string inviteId)
    {
        this.inviteId = inviteId;
    }
}
