/// <summary>
/// アカウントのデータ(ミッション一覧、ユーザー情報の更新)
/// </summary>
public class AccountManager : Singleton<AccountManager> {

    /// <summary>
    /// Mission lists that other code sets and reads; nothing in this class fills them.
    /// </summary>
    public MissionListModel MissionGetTopMissions { get; set; }
    public MissionListModel MissionGetHistoryMissions { get; set; }
    public MissionListModel MissionGetReceiveMissions { get; set; }

    /// <summary>API が返したユーザー情報で DataBase の UserDataModel を置き換える</summary>
    public void SetUserData(UserDataModel userData) {
        // A null argument leaves the stored UserDataModel in place instead of clearing it.
        if (userData != null) {
            Singleton<DataBase>.Instance.SetModel<UserDataModel>(userData);
        }
    }
}
