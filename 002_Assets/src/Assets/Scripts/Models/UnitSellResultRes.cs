/*
 * Response whose payload is a sell result record.
 */
using System;

[Serializable]
public class UnitSellResultRes : BaseMsgPackDataRes
{
    public UnitSellResultModel sellUnit;
}
