/*
 * Response carrying an array of LoadingTipMstModel beside the inherited header and maintenance
 * fields.
 */
using System;

[Serializable]
public class LoadingTipRes : BaseMsgPackDataRes
{
    public LoadingTipMstModel[] loadingTips;
}
