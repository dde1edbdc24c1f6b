/// <summary>
/// デイリークエスト詳細ページのプリタスク: 選んだクエスト(DayQuestDataModel)はバナーで保存済み、スタミナ表示用にユーザー情報を取り直す
/// </summary>
public class DailyQuestDatailPagePretask : ConnectionTask
{
	public override void OnStartConnection()
	{
		// The second argument is true, so user data is requested with that flag set.
		GetData<UserRequest, UserDataModel>(null, true);
	}
}
