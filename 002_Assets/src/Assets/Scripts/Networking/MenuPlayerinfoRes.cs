/// <summary>
/// /user/player_info、/user/other_player_info のレスポンス
/// </summary>
public class MenuPlayerinfoRes : BaseMsgPackDataRes {

    /// <summary>
    /// One response type serves both the own and the other-player endpoints.
    /// </summary>
    public MenuPlayerinfoModel playerInfo;
}
