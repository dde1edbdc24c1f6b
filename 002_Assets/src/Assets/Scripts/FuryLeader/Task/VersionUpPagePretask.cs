/// <summary>
/// バージョンアップページのプリタスク(ストアURLと報酬はログイン時の UserDataModel.appVersion を使う)
/// </summary>
public class VersionUpPagePretask : ConnectionTask
{
	public override void OnStartConnection()
	{
		TextureListModel.ReserveLoad("atlas", "version_up_page.png");
	}
}
