/// <summary>
/// /battle/get_battle_partner_data のレスポンス
/// </summary>
public class BattlePartnerDataRes : BaseMsgPackDataRes {

    public BattlePartnerModel battlePartnerData;
}
