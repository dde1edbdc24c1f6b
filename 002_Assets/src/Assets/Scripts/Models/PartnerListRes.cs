/*
 * Response carrying an array of PartnerDataModel beside the inherited header and maintenance
 * fields.
 */
using System;

[Serializable]
public class PartnerListRes : BaseMsgPackDataRes
{
    public PartnerDataModel[] partnerList;
}
