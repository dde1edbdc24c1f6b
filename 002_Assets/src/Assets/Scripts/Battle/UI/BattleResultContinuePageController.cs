/*
 * Awake wires the three buttons. OnEnable fills in the cost and coin message and the last
 * attacker's name, and hides the shortage window. Continue checks the stored coin count and opens
 * the shortage window if it is short; otherwise it asks the server to continue. On success, the
 * continue data is stored, coins are taken off locally, this page is hidden and battle_page is
 * shown again. Giving up marks a loss, then either loads the quest result page additively or
 * returns to the home scene.
 */
using UnityEngine;

/// <summary>
/// 敗北後のコンティニュー画面(battle_scene_pages/battle_result_continue_page)。
/// 召喚石で全員を回復して(BattleContinueModel)バトルを続けるか、諦めて敗北を送りホーム(競争・共闘はリザルト)へ
/// </summary>
public class BattleResultContinuePageController : UIControllerBase
{
	const string PageName = "battle_scene_pages/battle_result_continue_page";

	public int continueCost = 1;		// コンティニュー1回の召喚石
	public GameObject ContinueButton;
	public GameObject GiveUpButton;
	public UILabel MessageLabel;		// 必要な召喚石と所持数
	public UILabel LastAttackLabel;		// 最後に攻撃してきた敵
	public GameObject ShortageWindow;	// 召喚石が足りない
	public UILabel ShortageTitleLabel;
	public UILabel ShortageBodyLabel;
	public GameObject ShortageCloseButton;

	void Awake()
	{
		RegistUIButton(ContinueButton, "OnContinueButtonClicked");
		RegistUIButton(GiveUpButton, "OnGiveUpButtonClicked");
		RegistUIButton(ShortageCloseButton, "OnShortageCloseButtonClicked");
	}

	void OnEnable()
	{
		UserDataModel user = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		// A missing user model shows 0 coins.
		MessageLabel.text = string.Format(Daldatra.Localization.getText("msg_continue_confirm"), continueCost, user != null ? user.coin : 0);
		BattleResultShowModel show = Singleton<DataBase>.Instance.GetModel<BattleResultShowModel>();
		LastAttackLabel.text = show != null ? show.lastAttackEnemyName : string.Empty;
		ShortageWindow.SetActive(false);
	}

	void OnContinueButtonClicked()
	{
		UserDataModel user = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		// Checked against the locally stored coin count before any request, and the server is
		// called only when it covers the cost.
		if (user == null || user.coin < continueCost)
		{
			ShortageTitleLabel.text = Daldatra.Localization.getText("text_buy_stone");
			ShortageBodyLabel.text = string.Format(Daldatra.Localization.getText("msg_stone_shop_opt"), System.Environment.NewLine);
			ShortageWindow.SetActive(true);
			return;
		}
		BattleDataModel battleData = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();
		// Missing battle data sends battle_id 0.
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<BattleContinueRes>(
			"/battle/continue_by_summon_stone?battle_id=" + (battleData != null ? battleData.battleId : 0), OnReceiveContinue);
		Singleton<BasicConnectionUtility>.Instance.StartConnection(api);
	}

	// 回復内容を受け取ったらバトルページへ戻る: バトルページが再開時にユニットを回復して並べ直す
	void OnReceiveContinue(BattleContinueRes res)
	{
		// On failure nothing changes and this page stays open.
		if (!res.header.IsSuccess())
		{
			return;
		}
		Singleton<DataBase>.Instance.SetModel<BattleContinueModel>(res.battleContinue);
		// Coins are subtracted locally after the server's reply.
		Singleton<DataBase>.Instance.GetModel<UserDataModel>().coin -= continueCost;
		// This flag is read into the result if the player gives up later.
		BattleRuntimeModel.Get().useSummonstoneContinued = true;
		Singleton<PageLoader>.Instance.SetPageActive(PageName, false);
		Singleton<PageSwitchManager>.Instance.SwitchPage("battle_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Normal);
	}

	void OnShortageCloseButtonClicked()
	{
		ShortageWindow.SetActive(false);
	}

	// 諦める: 敗北を送ってホームへ。競争・共闘は到達距離を送ってリザルトへ(PvPの敗北と同じ)
	void OnGiveUpButtonClicked()
	{
		BattleResultModel result = Singleton<DataBase>.Instance.GetModel<BattleResultModel>();
		result.win = false;
		result.useSummonstoneContinued = BattleRuntimeModel.Get().useSummonstoneContinued;
		BattleType battleType = BattleSelectedModel.Get().battleType;
		// Competition and Joint stay in the battle scene and load the result page on top, with
		// both unload-all settings given false.
		if (battleType == BattleType.Competition || battleType == BattleType.Joint)
		{
			Singleton<PageLoader>.Instance.SetPageActive(PageName, false);
			BattleEndPreTask task = new BattleEndPreTask(result);
			task.SetUnloadAssetBundleAll(false);
			task.SetUnloadTextureAll(false, false);
			Singleton<PageSwitchManager>.Instance.SwitchPage("battle_scene_pages/quest_result_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, task);
			return;
		}
		// Other battle types run BattleEndPreTask, then HomePagePretask, while switching to
		// home_page in main_scene.
		CommonPretaskProxy pretask = new CommonPretaskProxy();
		pretask.AddPreTask(new BattleEndPreTask(result));
		pretask.AddPreTask(new HomePagePretask(true));
		Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "home_page", PageSwitchManager.Effect.Loading, pretask);
	}
}
