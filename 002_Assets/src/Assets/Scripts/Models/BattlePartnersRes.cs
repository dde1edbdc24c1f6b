/*
 * Server response listing partners as BattlePartnerModel entries.
 */
using System;

[Serializable]
public class BattlePartnersRes : BaseMsgPackDataRes
{
    public BattlePartnerModel[] partnerList;
}
