/// <summary>
/// /battle/inquire_pending_battle のレスポンス(貫通バトルがなければ null)
/// </summary>
public class PendingBattleRes : BaseMsgPackDataRes {

    public PendingBattleModel pendingBattle;
}
