/// <summary>
/// /home/battle_partner_bonus のレスポンス
/// </summary>
public class BattlePartnerBonusRes : BaseMsgPackDataRes {

    public BattlePartnerBonusModel battlePartnerBonus;
}
