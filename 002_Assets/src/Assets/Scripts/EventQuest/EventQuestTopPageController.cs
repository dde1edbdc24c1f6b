/*
 * Event quest top page showing player rank, stamina and a scrollable list of daily, competition
 * and joint quest banners, plus an optional event banner. A single popup serves both for errors
 * left by a failed quest start and for clear or completion rewards. OnEnable reads UserDataModel
 * and any OnErrorModel from the DataBase singleton, chooses which button container the popup
 * shows, then fills status, banners and the reward popup. Update runs a local stamina countdown
 * between server values. Popup buttons either request a recovery from the server, open the shop,
 * or close the popup and give input back to the Default layer.
 */
using Daldatra;
using System;
using UnityEngine;


public class EventQuestTopPageController : UIControllerBase {

	public enum DailyQuestType
	{
		Mon = 1,
		Tue = 2,
		Wed = 3,
		Thu = 4,
		Fri = 5,
		Sat = 6,
		Sun = 7,
		Other = 8,
	}

	/// <summary>
	/// StaminaTimer limits display refreshes to StaminaUpdateInterval; StaminaUpdateTimer counts
	/// seconds toward the next stamina recovery.
	/// </summary>
	float StaminaTimer;
	float StaminaUpdateTimer;
	private float StaminaUpdateInterval = 0.5f;
	UserDataModel userData;

	public UICamera camera;
	public GameObject HomeBtn;

	public UILabel RankLabel;
	public UISlider RankSlider;

	public UILabel APLabel;
	public UILabel LabelApTime;
	public UISlider APSlider;

	public UILabel LabelRankDetail;

	public GameObject ScrollPanel;
	public GameObject Grid;
	public UIGrid UIGrid;
	public GameObject DailyBannerInfo;
	public GameObject CompetitionBannerInfo;
	public GameObject JointBannerInfo;
	public GameObject BannerButton;
	public GameObject BannerBase;

	public GameObject CountionPopup;
	public UILabel PopupTitleLabel;
	public UILabel PopupMessLabel;
	public GameObject Error1BtnContainer;
	public GameObject Error1OkBtn;
	public GameObject Error1CancelBtn;
	public GameObject Error2BtnContainer;
	public GameObject Error2CancelBtn;
	public GameObject Error3BtnContainer;
	public GameObject Error3OkBtn;
	public GameObject Error3CancelBtn;
	public GameObject Error4BtnContainer;
	public GameObject Error4OkBtn;

	/// <summary>
	/// Seconds per stamina recovery, copied from UserDataModel in OnEnable.
	/// </summary>
	float StaminaIntervalSecond;

	void Awake()
	{
		if (this.HomeBtn != null) {
			RegistUIButton(this.HomeBtn, "OnHomeBtnClicked");
			this.HomeBtn.GetComponent<UIButton>().isEnabled = true;
		}
		// Unlike HomeBtn and BannerButton, these popup buttons are registered without a null
		// check. The Error4 OK button only closes the popup, like the cancel buttons.
		RegistUIButton(this.Error1OkBtn, "OnError1OkBtnClicked");
		RegistUIButton(this.Error3OkBtn, "OnError1ShopBtnClicked");
		RegistUIButton(this.Error1CancelBtn, "OnErrorCancelBtnClicked");
		RegistUIButton(this.Error2CancelBtn, "OnErrorCancelBtnClicked");
		RegistUIButton(this.Error3CancelBtn, "OnErrorCancelBtnClicked");
		RegistUIButton(this.Error4OkBtn, "OnErrorCancelBtnClicked");
		// initBanner may replace BannerButton with a newly created instance, so it has to run
		// before BannerButton is registered.
		initBanner();
		if (this.BannerButton != null) {
			RegistUIButton(this.BannerButton, "OnBannerButtonClicked");
		}
	}
	
	void Start()
	{
	}
	

	/// <summary>
	/// ¥Õ¥ì¡¼¥à¹¹¿·
	/// </summary>
	void Update()
	{
		// The recovery timer grows every frame, while UpdateStamina runs only once more than 0.5
		// seconds have built up in StaminaTimer.
		this.StaminaUpdateTimer += Time.deltaTime;

		this.StaminaTimer += Time.deltaTime;
		if (this.StaminaTimer > this.StaminaUpdateInterval) {
			this.UpdateStamina();
			this.StaminaTimer = 0.0f;
		}
	}


	private void OnEnable()
	{
		// CmnHeader Æå¥ë¤ÎÀÐ¤êÌá¤·
		base.SetAtlasTexture(false);
		base.SetLabelText(false);
		
		// The device escape or back button behaves like the home button.
		this.RegistNativeButton(
			this.gameObject, NativeButtonUtility.buttonType.Escape, new System.Action(OnHomeBtnClicked));
		
		userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		OnErrorModel onError = Singleton<DataBase>.Instance.GetModel<OnErrorModel>();
		// An OnErrorModel left in the DataBase by an earlier request is shown once here and then
		// deleted, so enabling the page again does not repeat it.
		if (onError != null)
		{
			if (onError.category == OnErrorModel.ErrorCategory.EventQuest)
			{
				// Í¥²è¥¯¥¨¥¹¥È¤Ç¤Î¥¨¥é¡¼¤É¤é
				if(onError.header.status == 1){
					this.Error1BtnContainer.SetActive(true);
					this.PopupTitleLabel.text = Daldatra.Localization.getText("text_not_enough_stamina");
					this.PopupMessLabel.text = string.Format(Daldatra.Localization.getText("msg_stamina_refill_stone"), userData.staminaRecoveryCost, Environment.NewLine, Environment.NewLine, userData.coin);
				}else if(onError.header.status == 4){
					this.Error4BtnContainer.SetActive(true);	// »Ä¤«¤Ã¤ÆÀÐ¤¤ÎÈ¤â°ÜÆ°
					this.PopupTitleLabel.text = Daldatra.Localization.getText("text_13_602");
					this.PopupMessLabel.text = string.Format(Daldatra.Localization.getText("text_13_603"), Environment.NewLine, Environment.NewLine);
				}else{
					this.Error2BtnContainer.SetActive(true);
					this.PopupTitleLabel.text = Daldatra.Localization.getText("msg_error");
					this.PopupMessLabel.text = onError.header.errorMessage;
				}
			}
			else if (onError.category == OnErrorModel.ErrorCategory.CompetitionQuest || onError.category == OnErrorModel.ErrorCategory.JointQuest) {
				// ÂÐ¿Í¥¯¥¨¥¹¥È¤Ç¤Î¥¨¥é¡¼¤É¤é
				if (onError.header.status == 1) {
					this.Error1BtnContainer.SetActive(true);
					this.PopupTitleLabel.text = Daldatra.Localization.getText("text_13_604");
					this.PopupMessLabel.text = string.Format(Daldatra.Localization.getText("text_13_605"), Environment.NewLine, Environment.NewLine, userData.coin);
				} else {
					this.Error2BtnContainer.SetActive(true);
					this.PopupTitleLabel.text = Daldatra.Localization.getText("text_13_606");
					this.PopupMessLabel.text = onError.header.errorMessage;
				}
			}
			// The popup opens for an OnErrorModel of any category; with another category, no
			// button container is switched on above.
			this.CountionPopup.SetActive(true);
			Singleton<DataBase>.Instance.DeleteModel<OnErrorModel>();
			// While the popup is open, the camera delivers events only to the 2dPOPUP layer,
			// blocking taps on the page beneath; OnErrorCancelBtnClicked restores Default.
			camera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));
		}

		this.ShowUserStatus();
		
		this.InitBannerInfo();
		
		// Runs after the error setup, so a pending reward overwrites the popup texts and leaves
		// only the Error2 buttons on.
		this.CheckCompReward();

		this.StaminaIntervalSecond = this.userData.staminaRecoveryIntervalSec;
		// The countdown resumes from the server's elapsed seconds rather than zero, so the first
		// recovery can arrive before a full interval.
		this.StaminaUpdateTimer = this.userData.elapsedSecond;
	}


	private void initBanner()
	{
		// Ê¥¼ï´¹(ÌîÀë)¥Ð¥Ê¡¼¤âÉ½¼¨¤¹¤ë¤è(^¡óq)
		BannerInfoModel banner = Singleton<DataBase>.Instance.FindModel<BannerInfoModel>((BannerInfoModel model) => { return model.type == (int)BannerType.EventTop; } );
		if (banner == null) {
			return;
		}

		TextureModel tm = null;
		// The external image is used only when both its domain and its file name are set;
		// otherwise the regular banner image is loaded.
		if (!string.IsNullOrEmpty(banner.externalImgDomain) && !string.IsNullOrEmpty(banner.externalImg)) {
			tm = TextureListModel.GetTextureModel("banner/external", banner.externalImg, true);
		}
		else {
			tm = TextureListModel.GetTextureModel("banner", banner.img, true);
		}

		if (tm == null) {
			return;
		}

		// The banner sits under the camera's Anchor_TopRight/Panel, offset by (-520, -60) from
		// that anchor.
		GameObject go = camera.transform.FindChild("Anchor_TopRight/Panel").gameObject;
		this.BannerButton = GameObjectUtility.AddChild(go, this.BannerBase);

		this.BannerButton.transform.localPosition = new Vector3(-520, -60, 0);

		this.BannerButton.transform.FindChild("Banner").gameObject.GetComponent<UITexture>().mainTexture = tm.Texture;
		this.BannerButton.transform.FindChild("Banner").gameObject.GetComponent<UITexture>().alpha = 1.0f;
		
		// ¥Ü¥¿¥ó¥Í¡¼¥à¤ò¸å¤Ç¹¹¿·¤¹¤ë¤«¤³¤È¤¬¤â¤·¤ì¤Ê¤¤¤Î¤Ç´°Á´¤ËºîÀ®¤·¤Æ¤«¤éÀßÄê¤·¤Æ¤â¤é¤¦¤è(^¡óq)
		UIControllerBaseWithBanners.UIControllerExtensions.SetBannerButtonName(this, this.BannerButton, banner);
	}

	
	private void UpdateStamina()
	{
		// ²óÉüÃæ¤Î¤ß¥«¥¦¥ó¥È¥À¥¦¥ó¤·¤Æ¡¢¤«¤ó¤¹¤¬¤Ê¤¯¤Æ¤â
		// 1Êâ¤Ê¾å¤ÎÊ¬UpdateÅÐ½ê¤¢¤ë¤è¤¦¤Ë¤¹¤ë(^¡óq)
		if (this.userData.stamina < this.userData.staminaMax) {
			this.LabelApTime.gameObject.SetActive(true);
			
			// Once the timer passes the interval, stamina rises by staminaRecoveryVal and the
			// timer restarts from zero.
			if (this.StaminaUpdateTimer > this.StaminaIntervalSecond) {
				this.userData.stamina += this.userData.staminaRecoveryVal;
				this.StaminaUpdateTimer = 0.0f;
			}
			// Example: with an interval of 300 and a timer of 120.4, SecondLeft truncates to 179
			// and the label gets 2 minutes and 59 seconds.
			int SecondLeft = (int)(this.StaminaIntervalSecond - this.StaminaUpdateTimer);
			TimeSpan _TimeSpan = new TimeSpan(0, 0, SecondLeft);
			
			this.LabelApTime.text = string.Format(Daldatra.Localization.getText("text_stamina_time"), _TimeSpan.Minutes, _TimeSpan.Seconds);
		} else {
			this.LabelApTime.gameObject.SetActive(false);
		}
		
		this.APLabel.text = string.Format(Daldatra.Localization.getText("text_stamina_gauge"), this.userData.stamina, this.userData.staminaMax);
		this.APSlider.value = ((float)this.userData.stamina / (float)this.userData.staminaMax);
	}

	private void ShowUserStatus() {

		if (this.userData != null) {
			this.LabelApTime.gameObject.SetActive(false);
			
			this.APLabel.text = string.Format(Daldatra.Localization.getText("text_stamina_gauge"), this.userData.stamina, this.userData.staminaMax);
			this.RankLabel.text = string.Format(Daldatra.Localization.getText("text_info_rank"), this.userData.level);
			this.APSlider.value = ((float)this.userData.stamina / (float)this.userData.staminaMax);
			// Progress counts only exp earned within the current rank. Example: exp 1250, accumExp
			// 1000 and nextExp 500 give a slider value of 0.5 and the text "250/500".
			this.RankSlider.value = (float)(userData.exp - userData.playerParameterMst.accumExp) / (float)userData.playerParameterMst.nextExp;
			
			this.LabelRankDetail.text = string.Format("{0}/{1}", userData.exp - userData.playerParameterMst.accumExp , userData.playerParameterMst.nextExp);
		
		}
	}

	private void InitBannerInfo()
	{
		DayQuestDataModel[] dailyModel = Singleton<DataBase>.Instance.GetModel<DayQuestDataModel[]>();
		CompetitionQuestDataModel[] compModel = Singleton<DataBase>.Instance.GetModel<CompetitionQuestDataModel[]>();
		JointQuestDataModel[] jointModel = Singleton<DataBase>.Instance.GetModel<JointQuestDataModel[]>();

		// Old banners are cleared first so a re-enable does not duplicate them.
		this.DestroyBannerList();
		
		// Each model array may be null, which skips that kind; banners are added in daily,
		// competition, joint order.
		if (dailyModel != null)
		{
			foreach (DayQuestDataModel banner in dailyModel) {
				GameObject obj = NGUITools.AddChild(this.Grid, this.DailyBannerInfo);
				
				DailyQuestBannerInfoBaseController controller = obj.GetComponent<DailyQuestBannerInfoBaseController>();
				controller.model = banner;
				controller.Init();
				obj.SetActive(true);
			}
		}
		if (compModel != null)
		{
			foreach (CompetitionQuestDataModel banner in compModel) {
				GameObject obj = NGUITools.AddChild(this.Grid, this.CompetitionBannerInfo);

				CompetitionQuestBannerInfoBaseController controller = obj.GetComponent<CompetitionQuestBannerInfoBaseController>();
				controller.model = banner;
				controller.Init();
				obj.SetActive(true);
			}
		}
		if (jointModel != null)
		{
			foreach (JointQuestDataModel banner in jointModel) {
				GameObject obj = NGUITools.AddChild(this.Grid, this.JointBannerInfo);

				JointQuestBannerInfoBaseController controller = obj.GetComponent<JointQuestBannerInfoBaseController>();
				controller.model = banner;
				controller.Init();
				obj.SetActive(true);
			}
		}
		
		this.UIGrid.repositionNow = true;
		
		// SpringPanel.Begin scrolls the panel toward y 105 at strength 50, and runs only while no
		// SpringPanel is already attached.
		if (ScrollPanel.GetComponent<SpringPanel>() == null){
			SpringPanel.Begin(ScrollPanel, new Vector3(0.0f, 105.0f, 0.0f), 50.0f);
		}
	}

	private void CheckCompReward()
	{
		BattleEffectModel _BattleEffect = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();
		BattleDataModel _BattleData = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();
		
		if (_BattleEffect == null || _BattleData == null) { return; }
		// A reward popup appears only after a daily, competition or joint battle whose effect
		// carries a reward with nonzero kind, item type and item id.
		if (_BattleData.battleType != (int)BattleType.Daily && _BattleData.battleType != (int)BattleType.Competition && _BattleData.battleType != (int)BattleType.Joint) { return; }
		
		if (_BattleEffect.clearCompReward == null) { return; }
		if (_BattleEffect.rewardKind == 0) { return; }
		if (_BattleEffect.clearCompReward.itemType == 0) { return; }
		if (_BattleEffect.clearCompReward.itemId == 0) { return; }
		
		string text = "";
		
		// rewardKind 1 chooses the clear texts; any other nonzero kind chooses the completion
		// texts.
		if (_BattleEffect.rewardKind == 1) {
			this.PopupTitleLabel.text = Daldatra.Localization.getText("text_clear_item");
			text = Daldatra.Localization.getText("msg_clear_item_get");
		}else{
			this.PopupTitleLabel.text = Daldatra.Localization.getText("text_completion_item_get");
			text = Daldatra.Localization.getText("msg_completion_item_get");
		}
		
		string PopupMessItemName = "";
		// For the listed types the item text includes a count, and itemId is passed as that count
		// argument.
		switch(_BattleEffect.clearCompReward.itemType) {
		case (int)CoinType.UnitCoin:
		case (int)CoinType.GachaMedal:
		case (int)CoinType.Material:
		case (int)CoinType.EliteMaterial:
		case (int)CoinType.UnitFragment:
			PopupMessItemName = string.Format(Daldatra.Localization.getText("text_item_count"), _BattleEffect.clearCompReward.name, _BattleEffect.clearCompReward.itemId);
			break;
		default:
			PopupMessItemName = _BattleEffect.clearCompReward.name;
			break;
		}
		
		// Format arguments: {0} is a line break, {1} the quest name, {2} the item text.
		this.PopupMessLabel.text = string.Format(text, Environment.NewLine, _BattleData.questName, PopupMessItemName);
		// Clearing the reward and storing the model back means the next OnEnable stops at the null
		// check, so the popup shows only once.
		_BattleEffect.clearCompReward = null;
		Singleton<DataBase>.Instance.SetModel<BattleEffectModel>(_BattleEffect);
		
		this.Error1BtnContainer.SetActive(false);
		this.Error2BtnContainer.SetActive(true);
		this.CountionPopup.SetActive(true);
	}


	private void DestroyBannerList()
	{
		foreach (Transform t in this.Grid.transform) {
			// The three banner templates live under Grid as well and are kept so that later
			// InitBannerInfo calls can still copy them.
			if(t.gameObject != DailyBannerInfo && t.gameObject != CompetitionBannerInfo && t.gameObject != JointBannerInfo){
				Destroy(t.gameObject);
			}
		}

	}

	/// <summary>
	/// ¥Û¡¼¥à¤Ø
	/// </summary>
	private void OnHomeBtnClicked()
	{
		HomePagePretask PagePretaskBase = new HomePagePretask(true);
		Singleton<PageSwitchManager>.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, PagePretaskBase);
	}
	
	private void OnError1OkBtnClicked() {
		// With any coin a recovery request is sent; with none, the popup switches to the Error3
		// buttons, whose OK opens the shop.
		if(this.userData.coin > 0){
			BattleSelectedModel battleData = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
			
			string recoveryURI = string.Empty;
			// Daily uses the stamina recovery endpoint, and joint and competition use the gate key
			// charge; any other type leaves the URI empty, sends nothing and leaves the popup
			// unchanged.
			switch(battleData.battleType) {
			case BattleType.Daily:
				recoveryURI = "/shop/recovery_stamina";
				break;
			case BattleType.Joint:
			case BattleType.Competition:
				recoveryURI = "/competition/charge_gate_key";
				break;
			}
			
			if (recoveryURI != string.Empty)
			{
				MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<StaminaRecRsltRes>(recoveryURI, OnReceiveStaminaRec);
				Singleton<APIManager>.Instance.StartConnection(api);
			}
		}else{
			this.Error1BtnContainer.SetActive(false);
			this.Error3BtnContainer.SetActive(true);
			this.PopupTitleLabel.text = Daldatra.Localization.getText("text_buy_stone");
			this.PopupMessLabel.text = string.Format(Daldatra.Localization.getText("msg_stone_shop_opt"), Environment.NewLine);
		}
	}
	/// <summary>
	/// Either way the popup switches to the Error2 buttons. On success, stamina and the gauge come
	/// from afterStamina, and a local notification is set for the gap to staminaMax or removed when
	/// stamina is full.
	/// </summary>
	public void OnReceiveStaminaRec(StaminaRecRsltRes res)
	{
		this.Error1BtnContainer.SetActive(false);
		this.Error2BtnContainer.SetActive(true);
		this.PopupTitleLabel.text = Daldatra.Localization.getText("text_stamina_refill");
		if(res.header.IsSuccess())
		{
			this.userData.stamina = res.staminaRecRslt.afterStamina;
			this.APLabel.text = string.Format(Daldatra.Localization.getText("text_stamina_gauge"), this.userData.stamina, this.userData.staminaMax);
			this.APSlider.value = ((float)this.userData.stamina / (float)this.userData.staminaMax);
			this.PopupMessLabel.text = Daldatra.Localization.getText("text_stamina_refill_done");

			if (res.staminaRecRslt != null && res.staminaRecRslt.staminaMax > res.staminaRecRslt.afterStamina) {
				LocalNotificationUtility.SetStaminaNotification(res.staminaRecRslt.staminaMax - res.staminaRecRslt.afterStamina);
			}else{
				LocalNotificationUtility.RemoveStaminaNotification();
			}
			
		}else{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			this.PopupMessLabel.text = res.header.errorMessage;
		}
	}

	/// <summary>
	/// Hides every button container and the popup, then lets the camera deliver events to the
	/// Default layer again.
	/// </summary>
	private void OnErrorCancelBtnClicked(){
		this.Error1BtnContainer.SetActive(false);
		this.Error2BtnContainer.SetActive(false);
		this.Error3BtnContainer.SetActive(false);
		this.Error4BtnContainer.SetActive(false);
		this.CountionPopup.SetActive(false);
		camera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("Default"));
	}
	
	private void OnError1ShopBtnClicked() {
		ShopTopPagePretask PagePretaskBase = new ShopTopPagePretask(1);
		Singleton<PageSwitchManager>.Instance.SwitchPage("shop_top_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, PagePretaskBase);
	}


	public void OnBannerButtonClicked(GameObject sender)
	{
		// Banner taps are handed to the shared banner extension, which switches to the summon page
		// for the sender.
		UIControllerBaseWithBanners.UIControllerExtensions.SwitchToSummonPage(this, sender);
	}
}
