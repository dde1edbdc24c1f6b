/*
 * Prepares the login page. On construction it turns on unloading of all asset bundles and
 * textures. OnStartConnection optionally clears cached user data and loading tips, reserves the
 * dictionary, theme music and login atlases, and queues the user, tips, login bonus, partner bonus
 * and pending battle requests. If the user reply calls for the other login mode, it stops the page
 * load, logs out, and logs in again. When that login finishes, it switches back to the login page
 * with a new task.
 */
using UnityEngine;
/// <summary>
/// ログインページのプリタスク
/// </summary>
public class LoginPagePretask : ConnectionTask
{
	/// <summary>
	/// True by default, so a plain LoginPagePretask always deletes and refetches the cached user
	/// data and loading tips.
	/// </summary>
	private bool forceLoad;

	public LoginPagePretask(bool forceLoad = true)
	{
		this.forceLoad = forceLoad;
		SetUnloadAssetBundleAll(true);
		SetUnloadTextureAll(true);
	}

	public override void OnStartConnection()
	{
		useUnload = false;
		if (forceLoad)
		{
			Singleton<DataBase>.Instance.DeleteModel<UserDataModel>();
			Singleton<DataBase>.Instance.DeleteModel<LoadingTipMstModel[]>();
		}
		DictionaryListModel.ReserveLoad(true);

		AssetbundleListModel.ReserveLoad("bgm", "maintheme_full");
		TextureListModel.ReserveLoad("atlas", "common_base_parts.png");
		TextureListModel.ReserveLoad("atlas", "login_page_parts.png");
		TextureListModel.ReserveLoad("atlas", "popup_page_parts.png");
		GetData<UserRequest, UserDataModel>(onReceiveUserInfo, false);
		GetData<UserGetLoadingTipsRequest, LoadingTipMstModel[]>(null, false);
		GetData<LoginbonusCheckRequest, LoginBonusResultModel>(null, false);
		GetData<HomeBattlePartnerBonusRequest, BattlePartnerBonusModel>(null, false);
		GetData<BattleInquirePendingBattleRequest, PendingBattleModel>(null, true);
	}

	private void onReceiveUserInfo(UserDataModel model)
	{
		if (model != null && model.appVersion != null && model.appVersion.isReview && !Singleton<LoginManager>.Instance.IsReviewLogin)
		{
			Singleton<PageSwitchManager>.Instance.StopLoadPage();
			Singleton<LoginManager>.Instance.Logout();
			Singleton<LoginManager>.Instance.AddLoginOnFinishCallBack(OnFinishLogin);
			Singleton<LoginManager>.Instance.ReReviewLogin();
		}
	}

	private void OnFinishLogin()
	{
		Singleton<ConnectionTaskManager>.Instance.ResetReceiveEvent();
		Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "login_page", PageSwitchManager.Effect.Loading, new LoginPagePretask());
	}
}
