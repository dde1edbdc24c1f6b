/*
 * Response carrying one MedalShopTradeResultModel beside the inherited header and maintenance
 * fields.
 */
using System;

[Serializable]
public class MedalShopTradeResultRes : BaseMsgPackDataRes
{
    public MedalShopTradeResultModel medalShopTradeResult;
}
