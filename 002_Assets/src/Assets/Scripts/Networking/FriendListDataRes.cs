/// <summary>
/// /friend/get_list のレスポンス
/// </summary>
public class FriendListDataRes : BaseMsgPackDataRes {

    /// <summary>
    /// Filled from the same response body that carries the header.
    /// </summary>
    public FriendListModel friendListData;
}
