/*
 * Server response wrapping one AreaSummonInfoModel in areaSummonInfo.
 */
using System;

[Serializable]
public class AreaSummonInfoRes : BaseMsgPackDataRes
{
    public AreaSummonInfoModel areaSummonInfo;
}
