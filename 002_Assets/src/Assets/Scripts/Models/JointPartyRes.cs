/*
 * Response carrying an array of JointPartyModel beside the inherited header and maintenance
 * fields.
 */
using System;

[Serializable]
public class JointPartyRes : BaseMsgPackDataRes
{
    public JointPartyModel[] partyList;
}
