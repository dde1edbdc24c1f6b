/*
 * Response carrying one BigBannerResponseModel beside the inherited header and maintenance fields.
 */
using System;

[Serializable]
public class BigBannerUserDataRes : BaseMsgPackDataRes
{
    public BigBannerResponseModel bigBannerResponse;
}
