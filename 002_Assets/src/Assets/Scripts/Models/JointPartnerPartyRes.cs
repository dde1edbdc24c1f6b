/*
 * Response carrying an array of JointPartnerPartyDataModel beside the inherited header and
 * maintenance fields.
 */
using System;

[Serializable]
public class JointPartnerPartyRes : BaseMsgPackDataRes
{
    public JointPartnerPartyDataModel[] jointPartyList;
}
