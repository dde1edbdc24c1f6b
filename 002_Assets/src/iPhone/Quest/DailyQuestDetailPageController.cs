/*
 * Shows one daily quest's difficulties as banners, together with the player's rank and a stamina
 * gauge that recovers locally between server updates. Entering a difficulty is gated by stamina:
 * when a banner's cost is above current stamina, a refill popup opens. OnEnable loads the user and
 * quest models from the DataBase singleton and must run ShowUserStatus first, because later steps
 * read the userData it caches. Update refreshes stamina twice a second. The popup's buttons either
 * call the stamina recovery API or offer the shop, and the ones that close it restore the camera
 * masks and footer layer that ShowBuyEnergyWindow changed.
 */
using System;
using UnityEngine;
using Daldatra;

public class DailyQuestDetailPageController : UIControllerBase
{
	public UILabel					RankLabel;
	public UISlider					RankSlider;
	public UILabel					APLabel;
	public UILabel					LabelApTime;
	public UISlider					APSlider;
	public UILabel					LabelRankDetail;
	public UILabel					QuestTitle;
	public UILabel					RemainTime;
	public GameObject				ScrollPanel;
	public GameObject				Grid;
	public UIGrid					UIGrid;
	public GameObject				BannerInfo;
	public GameObject				BackBtn;
	/// <summary>
	/// Filled from the quest model in OnEnable and copied into BattleSelectedModel.questId when a
	/// banner is clicked.
	/// </summary>
	public int						_dayQuestId;
	
	/// <summary>
	/// Either the fixed end-of-day time or, for event quests, the model's end date;
	/// CalcRemainingTimeStr parses it.
	/// </summary>
	private string					_questEndDate;
	private UserDataModel			userData;
	public GameObject NGUICamera;
	public GameObject EnergyWindow;
	public UILabel EnergyTitleLabel;
	public UILabel EnergyLabel;
	public GameObject EnergyYesButton;
	public GameObject EnergyNoButton;
	public GameObject EnergyOKButton;
	public GameObject YesToShopButton;
	public GameObject NoToShopButton;
	public GameObject MaxEnergyOKButton;
		
	/// <summary>
	/// Seconds since the last stamina label refresh; Update compares it with StaminaUpdateInterval.
	/// </summary>
	private float StaminaTimer;
	/// <summary>
	/// Seconds since the last stamina recovery, seeded from userData.elapsedSecond so the countdown
	/// carries on from the reported value.
	/// </summary>
	private float StaminaUpdateTimer;
	private float StaminaIntervalSecond;
	private float StaminaUpdateInterval = 0.5f;

	private void Awake()
	{
		if (BackBtn != null)
		{
			RegistUIButton(BackBtn, "OnBackBtnClicked");
		}
		if (BannerInfo != null)
		{	
			RegistUIButtonWithoutDelay(BannerInfo, "OnBannerInfoClicked");
		}
		
		if (EnergyYesButton != null)
		{	
			RegistUIButton(EnergyYesButton, "OnEnergyYesButtonClicked");
		}
		
		if (EnergyNoButton != null)
		{	
			RegistUIButton(EnergyNoButton, "OnEnergyNoButtonClicked");
		}
		
		if (EnergyOKButton != null)
		{	
			RegistUIButton(EnergyOKButton, "OnEnergyOKButtonClicked");
		}
		
		if (YesToShopButton != null)
		{	
			RegistUIButton(YesToShopButton, "OnYesToShopButtonClicked");
		}
		
		if (NoToShopButton != null)
		{	
			RegistUIButton(NoToShopButton, "OnNoToShopButtonClicked");
		}
	}
			
	public void OnEnable()
	{
		ShowUserStatus();
		 
		// Clearing the old banners first stops re-enabling the page from stacking a second set
		// under the grid.
		DestroyBannerInfo();
		
		DayQuestDataModel dataModel = Singleton<DataBase>.Instance.GetModel<DayQuestDataModel>();
		_dayQuestId						= dataModel.dayQuestId;
		QuestTitle.text					= dataModel.dayQuestName;
		// Non-event quests count down to the end of today; only event quests use the model's
		// endDate.
		_questEndDate					= "23:59:59";
		
		if (dataModel.dayQuestType == DayQuestType.EventQuest) // イベントクエストのみ繰り上げる
		{
			_questEndDate				= dataModel.endDate;
		}
				
		RemainTime.text					= string.Format(Localization.getText("text_remain_time"), CalcRemainingTimeStr(_questEndDate));	

		foreach (DayQuestDifficultyModel difficultyModel in dataModel.difficulties)
		{
			// Each difficulty gets a clone of the BannerInfo template as a child of Grid, and the
			// clone is activated only after Init fills it.
			GameObject banner = NGUITools.AddChild(Grid, BannerInfo);
			DailyQuestDetailBannerInfoBaseController bannerInfo = banner.GetComponent<DailyQuestDetailBannerInfoBaseController>();

			bannerInfo.questTitleName					= dataModel.dayQuestName;
			bannerInfo.model							= difficultyModel;
			bannerInfo.Init();
			banner.SetActive(true);
		}
		// Makes the UIGrid lay out the newly added banners.
		UIGrid.repositionNow = true;
		
		// A scroll spring starts only when the panel has none attached, so repeated enables do not
		// stack springs.
		if (ScrollPanel.GetComponent<SpringPanel>() == null)
		{
			SpringPanel.Begin(ScrollPanel, new Vector3(0, 105, 0), 50);
		}
		
		SetAtlasTexture(false);
		StaminaIntervalSecond = userData.staminaRecoveryIntervalSec;
		// Both timers come from userData, which ShowUserStatus set at the top of OnEnable.
		StaminaUpdateTimer = userData.elapsedSecond;
		
		SetAtlasTexture(false);
		SetLabelText(false);
	}
	
	
	private void Update() {
		StaminaUpdateTimer	+= Time.deltaTime;
		StaminaTimer		+= Time.deltaTime;

		// Throttles UpdateStamina to about every 0.5 s while StaminaUpdateTimer keeps counting
		// every frame.
		if (StaminaTimer > StaminaUpdateInterval) {
			UpdateStamina();
			StaminaTimer = 0;
		}
	}
	
	private void UpdateStamina() {

		// The countdown label is shown only while stamina is below maximum.
		if (userData.stamina < userData.staminaMax) {
			LabelApTime.gameObject.SetActive(true);
			// When the interval passes, one recovery amount is added and the countdown restarts
			// from zero.
			if (StaminaUpdateTimer > StaminaIntervalSecond) {
				userData.stamina   += userData.staminaRecoveryVal;
				StaminaUpdateTimer  = 0;
			}
						
			// Seconds left until the next recovery, truncated; for example interval 300 and timer
			// 125.4 give 174, shown as 2 minutes 54 seconds.
			int elapsedSecond = (int)(StaminaIntervalSecond - StaminaUpdateTimer);
			
			TimeSpan timespan = new TimeSpan(0, 0, elapsedSecond);
			LabelApTime.text = string.Format(Localization.getText("text_stamina_time"), timespan.Minutes, timespan.Seconds);
		}
		else {
			LabelApTime.gameObject.SetActive(false);
		}

		APLabel.text    = string.Format(Localization.getText("text_stamina_gauge"), userData.stamina, userData.staminaMax);
		// Gauge fill as a 0–1 ratio; for example 30 of 60 gives 0.5.
		APSlider.value  = (float)userData.stamina/(float)userData.staminaMax;
	}		
	
	//自分のステータスを表示
	private void ShowUserStatus()
	{
		userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		
		if (userData != null)
		{	
			//ApTime
			LabelApTime.gameObject.SetActive(false);
			
			//Ap
			APLabel.text		            = string.Format(Localization.getText("text_stamina_gauge"), userData.stamina, userData.staminaMax);
			
			//Level
			RankLabel.text		            = string.Format(Localization.getText("text_info_rank"), userData.level);
			
			APSlider.value                  = (float)userData.stamina/(float)userData.staminaMax;
			// Progress inside the current rank is exp minus the exp accumulated to reach it,
			// divided by nextExp; for example 1250, 1000 and 500 give 0.5, and the label below
			// reads "250/500".
			RankSlider.value                = (float)(userData.exp - userData.playerParameterMst.accumExp)/ (float)userData.playerParameterMst.nextExp;
			LabelRankDetail.text            = string.Format("{0}/{1}", (userData.exp - userData.playerParameterMst.accumExp), userData.playerParameterMst.nextExp);
		}
	}
	
	private void DestroyBannerInfo() {
		// The template itself is skipped, so later enables can still clone it.
		foreach (Transform child in Grid.transform)
		{
			if (child.gameObject != BannerInfo)
				Destroy(child.gameObject);
		}
	}
		
	private void OnBannerInfoClicked(GameObject sender)
	{
		DailyQuestDetailBannerInfoBaseController bannerInfo = sender.GetComponent<DailyQuestDetailBannerInfoBaseController>();
		
		if (bannerInfo != null)
		{
			BattleSelectedModel f_sendModel = BattleSelectedModel.Get();
			f_sendModel.questId = _dayQuestId;
			f_sendModel.questStepId = bannerInfo.model.dayQuestDifficulty;
			// Stamina is refreshed first so recovery since the last tick counts toward the check.
			UpdateStamina();
			// The cost is read back from the banner's label text; Convert.ToInt32 throws if that
			// text is not an integer.
			int f_useStamina = Convert.ToInt32(bannerInfo.useStaminaLabel.text);
			if(f_useStamina > userData.stamina)
			{
				ShowBuyEnergyWindow();
			}
			else
			{
			Singleton<PageSwitchManager>.Instance.SwitchPage("friend_select_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new FriendSelectPretask(false));
			}
		}
	}
	
	public void ShowBuyEnergyWindow()
	{		
		// The camera draws both popup and default layers, but only the popup layer receives input,
		// which blocks the page under the window.
		NGUICamera.GetComponent<Camera>().cullingMask = 1<<LayerMask.NameToLayer("2dPOPUP") | 1<<LayerMask.NameToLayer("Default");
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<LayerMask.NameToLayer("2dPOPUP");
		
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		
		EnergyTitleLabel.text = Localization.getText("text_not_enough_stamina");
		EnergyLabel.text = string.Format(Localization.getText("msg_stamina_refill_stone"), userData.staminaRecoveryCost, System.Environment.NewLine, System.Environment.NewLine, userData.coin);
		
		EnergyYesButton.SetActive(true);
		EnergyNoButton.SetActive(true);
		EnergyOKButton.SetActive(false);
		YesToShopButton.SetActive(false);
		NoToShopButton.SetActive(false);
		MaxEnergyOKButton.SetActive(false);
		EnergyWindow.SetActive(true);
		
		// ネイティブボタンのイベントハンドラを追加
		RegistNativeButton(EnergyWindow, NativeButtonUtility.buttonType.Escape, OnEnergyNoButtonClicked);
	}
	
	public void OnEnergyYesButtonClicked()
	{
		// With enough coins the recovery API is called; otherwise the same window switches to the
		// shop offer with Yes/No-to-shop buttons.
		if(userData.coin >= userData.staminaRecoveryCost)
		{
			MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<StaminaRecRsltRes>("/shop/recovery_stamina", OnReceiveStaminaRec);
			Singleton<APIManager>.Instance.StartConnection(api);
		}
		else
		{
			EnergyTitleLabel.text = Localization.getText("text_buy_stone");
			EnergyLabel.text = string.Format(Localization.getText("msg_stone_shop_opt"), System.Environment.NewLine);
			EnergyYesButton.SetActive(false);
			EnergyNoButton.SetActive(false);
			EnergyOKButton.SetActive(false);
			YesToShopButton.SetActive(true);
			NoToShopButton.SetActive(true);
			MaxEnergyOKButton.SetActive(false);
			EnergyWindow.SetActive(true);
			
			// ネイティブボタンのイベントハンドラを追加
			RegistNativeButton(EnergyWindow, NativeButtonUtility.buttonType.Escape, OnEnergyNoButtonClicked);
		}
	}
	
	public void OnEnergyNoButtonClicked()
	{
		// Undoes ShowBuyEnergyWindow's masks and footer layer and rebinds the back button to
		// leaving the page.
		NGUICamera.GetComponent<Camera>().cullingMask = 1<<LayerMask.NameToLayer("Default");
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<LayerMask.NameToLayer("Default");
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

		EnergyWindow.SetActive(false);
		
		// ネイティブボタンのイベントハンドラを設定する
		RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnBackBtnClicked);
	}
	
	public void OnEnergyOKButtonClicked()
	{
		EnergyWindow.SetActive(false);
		NGUICamera.GetComponent<Camera>().cullingMask = 1<<LayerMask.NameToLayer("Default");
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<LayerMask.NameToLayer("Default");
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	
	public void OnYesToShopButtonClicked()
	{
		EnergyWindow.SetActive(false);
		NGUICamera.GetComponent<Camera>().cullingMask = 1<<LayerMask.NameToLayer("Default");
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<LayerMask.NameToLayer("Default");
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		
        Singleton<PageSwitchManager>.Instance.SwitchPage("shop_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new ShopTopPagePretask(1));
	}
	
	public void OnNoToShopButtonClicked()
	{
		EnergyWindow.SetActive(false);
		NGUICamera.GetComponent<Camera>().cullingMask = 1<<LayerMask.NameToLayer("Default");
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1<<LayerMask.NameToLayer("Default");
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	
	/// <summary>
	/// On success the local stamina comes from the server, so the gauge shows the recovered value
	/// before the next Update tick.
	/// </summary>
	public void OnReceiveStaminaRec(StaminaRecRsltRes res)
	{
		if(res.header.IsSuccess())
		{
			userData.stamina = res.staminaRecRslt.afterStamina;
			APLabel.text = string.Format(Localization.getText("text_stamina_gauge"), userData.stamina, userData.staminaMax);
			APSlider.value  = (float)userData.stamina/(float)userData.staminaMax;
			
			EnergyTitleLabel.text = Localization.getText("text_stamina_refill");
			EnergyLabel.text = Localization.getText("text_stamina_refill_done");
			
			// A stamina notification is scheduled for the amount still missing, or removed when
			// stamina is already at maximum.
			if (res.staminaRecRslt != null && (res.staminaRecRslt.staminaMax > res.staminaRecRslt.afterStamina))
			{
				LocalNotificationUtility.SetStaminaNotification(res.staminaRecRslt.staminaMax - res.staminaRecRslt.afterStamina);
			}
			else
			{
				LocalNotificationUtility.RemoveStaminaNotification();
			}
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			EnergyLabel.text = res.header.errorMessage;
		}
		
		// On both success and failure the popup ends with only the OK button, which closes it.
		EnergyYesButton.SetActive(false);
		EnergyNoButton.SetActive(false);
		EnergyOKButton.SetActive(true);
		YesToShopButton.SetActive(false);
		NoToShopButton.SetActive(false);
	}
	
	private void OnBackBtnClicked()
	{
		Singleton<PageSwitchManager>.Instance.SwitchPage("events/event_quest_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EventQuestTopPagePretask());
	}
	
	//イベントクエストの残り時間を計算
	public string CalcRemainingTimeStr(string lastTimeStr)
	{
		string retVal = string.Empty;
		
		DateTime f_wtLasTime        = DateTime.Parse(lastTimeStr);
		
		DateTime f_wtNowDate        = System.DateTime.Now;
		// Now is formatted with the "T" long-time pattern and parsed back, which drops fractional
		// seconds; for a time-only end value both sides then fall on today's date.
		string f_nowTimeStr = f_wtNowDate.ToString("T");			// yyyy/M/d H:mm:ss → H:mm:ss の形式に変換
		
		DateTime f_wtNow			= DateTime.Parse(f_nowTimeStr);	// H:mm:ss の形式に変換
		
		// For example, end 23:59:59 and now 22:30:15 give 1:29:44, which is Hour 1 and Min 29.
		TimeSpan remainTime			= f_wtLasTime - f_wtNow;

		int Day						= remainTime.Days;
		int Hour					= remainTime.Hours;
		int Min						= remainTime.Minutes;
		int Sec						= remainTime.Seconds;
		
		// 残り00:01:59までは、Hourにすべて格納されるので補正を追加。
		if( Min == 59 ) {
			Min = -1;
			Hour++;
		}
		
		// Minutes are shown rounded up by one (0:04:10 shows 5 minutes), a whole-day remainder
		// shows only days, under a minute uses a fixed text, and zero or negative gives an empty
		// string.
		if		( Day	> 0		) { retVal = string.Format(Localization.getText("text_remain_day"),	Day	); }//残り-1日
		else if ( Hour	> 0		) { retVal = string.Format(Localization.getText("text_remain_hour_minute"), Hour.ToString(), (Min + 1).ToString()); }//残り-1時間-1分
		else if ( Min	> 0		) { retVal = string.Format(Localization.getText("text_remain_minute"), (Min + 1).ToString()); }//残り-1分
		else if ( Sec	> 0		) { retVal = Localization.getText("text_remain_minute1"); }//残り1分未満
		else					  { retVal = string.Empty; }

		return retVal;
	}
}
