/*
 * Response carrying one MedalShopLineupAllModel beside the inherited header and maintenance
 * fields.
 */
using System;

[Serializable]
public class MedalShopLineupRes : BaseMsgPackDataRes
{
    public MedalShopLineupAllModel medalShopLineup;
}
