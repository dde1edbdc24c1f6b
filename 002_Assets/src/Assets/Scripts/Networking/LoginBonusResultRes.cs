/// <summary>
/// /loginbonus/check のレスポンス
/// </summary>
public class LoginBonusResultRes : BaseMsgPackDataRes {

    /// <summary>
    /// Filled from the /loginbonus/check response next to the header.
    /// </summary>
    public LoginBonusResultModel loginBonusResult;
}
