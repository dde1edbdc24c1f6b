/*
 * Shows a player info page for either the local player or another player, chosen by the
 * otherPlayerInfo flag of the MenuPlayerinfoModel held in DataBase. Awake binds the buttons to
 * handlers given by name and, when another player is shown, takes the page to return to from the
 * history. OnEnable reads the model on each activation and fills one of two panels. The name and
 * comment popups move input onto the popup layer, post the new text to the server, and
 * onReceiveUserInfo writes the reply into UserDataModel and the labels or shows an error popup.
 * While a request is pending, disableCancelButton and disabled colliders block cancelling and
 * sending again.
 */
using UnityEngine;

// プレイヤーインフォページコントローラー
public class MenuPlayerinfoPageController : UIControllerBase 
{
	// PlayerInfoパート
	public GameObject ImageButton;
	public GameObject PentagramButton;
	public GameObject ChangeCommentButton;

	/// <summary>
	/// InitOwnUserInfo and InitOtherUserInfo each activate one of these two panels and deactivate
	/// the other.
	/// </summary>
	public GameObject OwnPlayerInfoPanel;
	public GameObject OtherPlayerInfoPanel;

	// 名前入力パート
	public GameObject InputPopup;
	/// <summary>
	/// ReturnPopup shows a server error text; its ReturnButton goes to OnCancelButtonClicked like
	/// the two cancel buttons.
	/// </summary>
	public GameObject CommentInputPopup;
	public GameObject ReturnPopup;
	public GameObject ChangeButton;
	public GameObject ConfirmButton;
	public GameObject CancelButton;
	public GameObject CancelCommentButton;
	public GameObject ConfirmCommentButton;
	public GameObject ReturnButton;

	public GameObject PentagramInfoPart;
	public GameObject BattleInfoPart;
	public GameObject UnitBase;
	public GameObject UnitFrame;

	/// <summary>
	/// Its eventReceiverMask is switched between the Default and 2dPOPUP layers so that only the
	/// layer in front takes clicks while a popup is open.
	/// </summary>
	public UICamera NGUICamera;

	public UILabel UserNameInputHint;
	public UILabel UserNameInputLabel;
	public UIInput UserNameInput;
	public UILabel UserCommentInputHint;
	public UILabel UserCommentInputLabel;
	public UIInput UserCommentInput;
	public UILabel ComboLabel;
	public UILabel DamageLabel;
	public UILabel QuestLabel;
	public UILabel QuestTitleLabel;
	public UILabel CompetitionNumLabel;
	public UILabel CompetitionTitleLabel;

	// ユーザー情報
	public UILabel ApLabel;
	public UILabel CommentLabel;
	public UILabel ContinueDaysLabel;
	public UILabel CostLabel;
	public UILabel StaminaLabel;
	public UILabel InviteIdLabel;
	public UILabel UserLevelLabel;
	public UILabel UserNameLabel;

	// リーダーユニット情報
	public UILabel UnitAttackLabel;
	public UILabel UnitAttackTitleLabel;
	public UILabel UnitDefenseLabel;
	public UILabel UnitHPLabel;
	public UILabel UnitLevelLabel;
	public UILabel UnitLevelTitleLabel;
	public UILabel UnitNextExpLabel;
	public UILabel UnitNameLabel;
	public UITexture UnitFullTexture;

	// ペンタグラム情報
	public UILabel DarkLevelLabel;
	public UILabel FireLevelLabel;
	public UILabel LightLevelLabel;
	public UILabel WaterLevelLabel;
	public UILabel WindLevelLabel;
	/// <summary>
	/// Each slider is set to the attribute level divided by 15, so level 6 gives 0.4 and level 15 a
	/// full bar.
	/// </summary>
	public UISlider DarkSlider;
	public UISlider FireSlider;
	public UISlider LightSlider;
	public UISlider WaterSlider;
	public UISlider WindSlider;
	public UILabel DarkNoteLabel;
	public UILabel FireNoteLabel;
	public UILabel LightNoteLabel;
	public UILabel WaterNoteLabel;
	public UILabel WindNoteLabel;
	public UILabel ReturnPopupLabel;
    public UIDragPanelContents MyInfoPanel;
    // プレイヤーデータ
    MenuPlayerinfoModel PlayerinfoData;

    public GameObject BackButton;

    public UILabel OtherCommentLabel;
    public UILabel OtherContinueDaysLabel;
    public UILabel OtherInviteIdLabel; 
    public UILabel OtherUserLevelLabel; 
    public UILabel OtherUserLoginLable; 
    public UILabel OtherUserNameLabel; 
    public UILabel OtherUnitAttackLabel; 
    public UILabel OtherUnitDefenseLabel; 
    public UILabel OtherUnitHPLabel; 
    public UILabel OtherUnitLevelLabel; 
    public UILabel OtherUnitNameLabel; 
    public UILabel OtherComboLabel; 
    public UILabel OtherDamageLabel; 
    public UILabel OtherQuestLabel; 
    public UILabel OtherQuestTitleLabel;
    public UILabel OtherCompetitionNumLabel;    
    public UILabel OtherCompetitionTitleLabel; 
    public GameObject OtherUnitFrame;

    /// <summary>
    /// Page name from the history, set in Awake only for another player's view; OnBackButtonClicked
    /// switches to it.
    /// </summary>
    private string otherUserReturnPage;

    /// <summary>
    /// True from a confirm click until the server reply is handled; OnCancelButtonClicked returns
    /// at once while it is set.
    /// </summary>
    private bool disableCancelButton = false;

	// Use this for initialization
	void Awake() 
	{
		// Each button is bound only if assigned in the inspector; the handler is given as a method
		// name string, so renaming a handler needs the string changed too.
		if (ImageButton != null)
		{
            RegistUIButton(ImageButton, "OnImageButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (PentagramButton != null)
		{
            RegistUIButton(PentagramButton, "OnPentagramButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (ChangeButton != null)
		{
            RegistUIButton(ChangeButton, "OnChangeButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (ChangeCommentButton != null)
		{
			RegistUIButton(ChangeCommentButton, "OnChangeCommentButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (ConfirmButton != null)
		{
            RegistUIButton(ConfirmButton, "OnConfirmButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
		}
		if (ConfirmCommentButton != null)
		{
            RegistUIButton(ConfirmCommentButton, "OnCommentConfirmButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
		}
		if (CancelButton != null)
		{
            RegistUIButton(CancelButton, "OnCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
		}
		if (CancelCommentButton != null)
		{
            // CancelCommentButton and ReturnButton share OnCancelButtonClicked, which hides all
            // three popups together.
            RegistUIButton(CancelCommentButton, "OnCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
		}
		if (ReturnButton != null)
		{
            RegistUIButton(ReturnButton, "OnCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
		}
        if (BackButton != null)
        {
            RegistUIButton(BackButton, "OnBackButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
        }

        // Awake reads the model only to decide how to handle the page history.
        PlayerinfoData = Singleton<DataBase>.Instance.GetModel<MenuPlayerinfoModel>();

        if (PlayerinfoData.otherPlayerInfo)
        {
            // Takes the previous page name off the history; if that is image_page, it takes one
            // more, so Back skips the image page and returns to the page before it.
            otherUserReturnPage = PageRoot.PopHistory(false);
            if (otherUserReturnPage == "image_page")
            {
                otherUserReturnPage = PageRoot.PopHistory(false);
            }
        }
	}

    /// <summary>
    /// Runs every frame. A name label longer than 11 characters shows the msg_enter_name_10 hint,
    /// and 11 or fewer shows msg_enter_name_within10. Comments use the same rule with 26.
    /// </summary>
    void Update()
    {
        if (UserNameInputLabel != null && UserNameInputLabel.text.Length > 11)
        {
            UserNameInputHint.text = Daldatra.Localization.getText("msg_enter_name_10");
        }
        else
        {
            UserNameInputHint.text = Daldatra.Localization.getText("msg_enter_name_within10");
        }

        if (UserCommentInputLabel != null && UserCommentInputLabel.text.Length > 26)
        {
            UserCommentInputHint.text = Daldatra.Localization.getText("msg_enter_intro_25");
        }
        else
        {
            UserCommentInputHint.text = Daldatra.Localization.getText("msg_enter_intro_within25");
        }

        // An empty or whitespace-only field is refilled from UserDataModel, so a cleared field
        // goes back to the stored name on the next frame.
        if (UserNameInputLabel != null && string.IsNullOrEmpty(UserNameInputLabel.text.Trim()))
        {
            UserDataModel playerModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
            UserNameInputLabel.text = playerModel.name;
        }

        // Same refill rule for the comment, taken from the stored comment.
        if (UserCommentInputLabel != null && string.IsNullOrEmpty(UserCommentInputLabel.text.Trim()))
        {
            UserDataModel playerModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
            UserCommentInputLabel.text = playerModel.comment;
        }
    }

	/// <summary>
	/// Runs on every activation so the shown data is reread each time. If the model is missing it
	/// returns before any panel is filled.
	/// </summary>
	void OnEnable()
    {
        PlayerinfoData = Singleton<DataBase>.Instance.GetModel<MenuPlayerinfoModel>();
        if (PlayerinfoData == null)
        {
            return;
        }
        if (PlayerinfoData.otherPlayerInfo)
        {
            InitOtherUserInfo();
        }
        else
        {
            InitOwnUserInfo();
        }
        SetAtlasTexture();
        SetLabelText();
    }

	/// <summary>
	/// Fills the own-player panel and shows the name change button. The pentagram part is shown
	/// only if the tutorial allows it.
	/// </summary>
	private void InitOwnUserInfo()
	{
		OtherPlayerInfoPanel.SetActive(false);
		OwnPlayerInfoPanel.SetActive(true);
		ChangeButton.SetActive(true);

		// ユーザー情報をセット
		CommentLabel.text = PlayerinfoData.userData.comment;
        ApLabel.text = string.Format(Daldatra.Localization.getText("text_remaining_ap"), PlayerinfoData.userData.ap);
        // The day count is derived from userCreateDate by DiffTimeToStringForDay and put into the
        // localized format.
        ContinueDaysLabel.text = string.Format(Daldatra.Localization.getText("text_continued_day_count"), UIControllerUtility.DiffTimeToStringForDay(PlayerinfoData.userCreateDate));
        CostLabel.text = string.Format(Daldatra.Localization.getText("text_max_cost"), PlayerinfoData.userData.deckCost);
        StaminaLabel.text = string.Format((Daldatra.Localization.getText("text_top_stamina")), PlayerinfoData.userData.stamina, PlayerinfoData.userData.staminaMax);
		InviteIdLabel.text = string.Format(Daldatra.Localization.getText("text_info_id"), PlayerinfoData.userData.inviteId);
        UserLevelLabel.text = string.Format(Daldatra.Localization.getText("text_info_rank"), PlayerinfoData.userData.level);
		UserNameLabel.text = PlayerinfoData.userData.name;

        // リーダーユニット
		UnitAttackLabel.text = "[ffd11b]" + PlayerinfoData.leaderUnitData.attack + "[-]";
		// For a unit with battleType 4 only the title changes to the refill level text; the value
		// shown is still the attack.
		if (PlayerinfoData.leaderUnitData.unitMst.battleType == 4)
		{
            UnitAttackTitleLabel.text = Daldatra.Localization.getText("text_refill_level");
			UnitAttackLabel.text = "[ffd11b]" + PlayerinfoData.leaderUnitData.attack + "[-]";
		}
		UnitDefenseLabel.text = "[ffd11b]" + PlayerinfoData.leaderUnitData.defense + "[-]";
		UnitHPLabel.text = "[ffd11b]" + PlayerinfoData.leaderUnitData.hp + "[-]";
		// Max level is defaultMaxLevel + addLevel × limitBreakLevel; with 50, 5 and 2 the label
		// shows the unit level against 60.
		UnitLevelLabel.text = string.Format(Daldatra.Localization.getText("text_info_level"), PlayerinfoData.leaderUnitData.unitLevel, PlayerinfoData.leaderUnitData.unitStatusMst.defaultMaxLevel + PlayerinfoData.leaderUnitData.unitStatusMst.addLevel * PlayerinfoData.leaderUnitData.limitBreakLevel);
        UnitLevelTitleLabel.text = Daldatra.Localization.getText("text_level");
        UnitNextExpLabel.text = string.Format(Daldatra.Localization.getText("text_next_level_count"), PlayerinfoData.expNeededNext);
		UnitNameLabel.text = PlayerinfoData.leaderUnitData.name;
		
		// 挑戦ランクイベント
		ComboLabel.text = string.Format(Daldatra.Localization.getText("text_combo_count"), PlayerinfoData.maxCombo);
		DamageLabel.text = "[ffd11b]" + PlayerinfoData.maxDamage + "[-]";
        // The quest labels are hidden on this page in both panels.
        QuestLabel.gameObject.SetActive(false);
        QuestTitleLabel.gameObject.SetActive(false);

		// If no texture model is found, UnitFullTexture keeps whatever texture it had before.
		TextureModel textureModel = TextureListModel.GetTextureModel("unit/full", PlayerinfoData.leaderUnitData.unitMst.img + ".png", true);
		if (textureModel != null)
		{
			UnitFullTexture.mainTexture = textureModel.Texture;
		}
		if (UnitBase != null && UnitFrame != null)
		{
			// Old children are destroyed before a new clone is added, so reopening the page does
			// not stack unit objects. Unity destroys them at the end of the frame.
			foreach (Transform childTransform in UnitFrame.transform)
			{
				GameObject.Destroy(childTransform.gameObject);
			}
			// NGUITools.AddChild instantiates UnitBase under UnitFrame; the controller gets the
			// leader unit and is initialised before the object is activated.
			GameObject unitObj = NGUITools.AddChild(UnitFrame, UnitBase);
			UnitBaseController unit = unitObj.GetComponent<UnitBaseController>();
			if (unit != null)
			{
                unit.UnitModel = PlayerinfoData.leaderUnitData;
				unit.Init();
			}
			unitObj.SetActive(true);
        }

        // If the pentagram is not yet available, its part is hidden, the battle info is moved up
        // to y = -360, and the method returns before the attribute loop, so those labels are left
        // unchanged.
        if (!TutorialManager.CanOpenPentagram())
        {
            // ペンタグラムを非表示
            PentagramInfoPart.SetActive(false);
            BattleInfoPart.transform.localPosition = new Vector3(BattleInfoPart.transform.localPosition.x, -360, BattleInfoPart.transform.localPosition.z);
            return;
        }

		// Attribute ids 1 to 5 fill the fire, water, wind, light and dark rows. Other ids are
		// ignored, and an id missing from the list leaves its row unchanged.
		foreach (UserAttributeDetailModel attrModel in PlayerinfoData.userAttributeData)
		{
			if (attrModel.attribute == 1)
			{
				FireLevelLabel.text = attrModel.attributeLevel + string.Empty;
				FireSlider.value = (attrModel.attributeLevel) / 15.0f;
				// A needAttack of zero or less shows the max level text; otherwise the format
				// shows the attack still needed. Both formats get a newline argument.
				if (attrModel.needAttack <= 0)
				{
                    FireNoteLabel.text = string.Format(Daldatra.Localization.getText("text_max_level"), System.Environment.NewLine);
				}
				else
				{
                    FireNoteLabel.text = string.Format(Daldatra.Localization.getText("text_need_attack"), attrModel.needAttack, System.Environment.NewLine);
				}
			}
			else if (attrModel.attribute == 2)
			{
				WaterLevelLabel.text = attrModel.attributeLevel + string.Empty;
				WaterSlider.value = (attrModel.attributeLevel) / 15.0f;
				if (attrModel.needAttack <= 0)
				{
                    WaterNoteLabel.text = string.Format(Daldatra.Localization.getText("text_max_level"), System.Environment.NewLine);
				}
				else
				{
                    WaterNoteLabel.text = string.Format(Daldatra.Localization.getText("text_need_attack"), attrModel.needAttack, System.Environment.NewLine);
				}
			}
			else if (attrModel.attribute == 3)
			{
				WindLevelLabel.text = attrModel.attributeLevel + string.Empty;
				WindSlider.value = (attrModel.attributeLevel) / 15.0f;
				if (attrModel.needAttack <= 0)
				{
                    WindNoteLabel.text = string.Format(Daldatra.Localization.getText("text_max_level"), System.Environment.NewLine);
				}
				else
				{
                    WindNoteLabel.text = string.Format(Daldatra.Localization.getText("text_need_attack"), attrModel.needAttack, System.Environment.NewLine);
				}
			}
			else if (attrModel.attribute == 4)
			{
				LightLevelLabel.text = attrModel.attributeLevel + string.Empty;
				LightSlider.value = (attrModel.attributeLevel) / 15.0f;
				if (attrModel.needAttack <= 0)
				{
                    LightNoteLabel.text = string.Format(Daldatra.Localization.getText("text_max_level"), System.Environment.NewLine);
				}
				else
				{
                    LightNoteLabel.text = string.Format(Daldatra.Localization.getText("text_need_attack"), attrModel.needAttack, System.Environment.NewLine);
				}
			}
			else if (attrModel.attribute == 5)
			{
				// The dark row follows the same slider and note rules as the rows above.
				DarkLevelLabel.text = attrModel.attributeLevel + string.Empty;
				DarkSlider.value = (attrModel.attributeLevel) / 15.0f;
				if (attrModel.needAttack <= 0)
				{
                    DarkNoteLabel.text = string.Format(Daldatra.Localization.getText("text_max_level"), System.Environment.NewLine);
				}
				else
				{
                    DarkNoteLabel.text = string.Format(Daldatra.Localization.getText("text_need_attack"), attrModel.needAttack, System.Environment.NewLine);
				}
			}
		}
	}

    /// <summary>
    /// Fills the other-player panel and hides the own panel and the change button. It uses its own
    /// localization keys and has no pentagram section.
    /// </summary>
    private void InitOtherUserInfo()
    {
        OwnPlayerInfoPanel.SetActive(false);
        ChangeButton.SetActive(false);
        OtherPlayerInfoPanel.SetActive(true);
        BackButton.SetActive(true);

        // ユーザー情報をセット
        OtherCommentLabel.text = PlayerinfoData.userData.comment;
        OtherContinueDaysLabel.text = string.Format(Daldatra.Localization.getText("text_continued_day_count_2"), UIControllerUtility.DiffTimeToStringForDay(PlayerinfoData.userCreateDate));
        // The ID text is built with inline color markup instead of a localized format.
        OtherInviteIdLabel.text = "[ffd11b]ID:" + PlayerinfoData.userData.inviteId + "[-]";
        OtherUserLevelLabel.text = string.Format(Daldatra.Localization.getText("text_prefab_13"), PlayerinfoData.userData.level);
        // The last login value is added after the localized title and a space.
        OtherUserLoginLable.text = Daldatra.Localization.getText("text_last_login") + " " + PlayerinfoData.lastOnline;
        OtherUserNameLabel.text = PlayerinfoData.userData.name;

        // リーダーユニット
        OtherUnitAttackLabel.text = "[ffd11b]" + PlayerinfoData.leaderUnitData.attack + "[-]";
        OtherUnitDefenseLabel.text = "[ffd11b]" + PlayerinfoData.leaderUnitData.defense + "[-]";
        OtherUnitHPLabel.text = "[ffd11b]" + PlayerinfoData.leaderUnitData.hp + "[-]";
        OtherUnitLevelLabel.text = string.Format(Daldatra.Localization.getText("text_prefab_11"), PlayerinfoData.leaderUnitData.unitLevel, PlayerinfoData.leaderUnitData.unitStatusMst.defaultMaxLevel + PlayerinfoData.leaderUnitData.unitStatusMst.addLevel * PlayerinfoData.leaderUnitData.limitBreakLevel);
        OtherUnitNameLabel.text = PlayerinfoData.leaderUnitData.name;

        // 挑戦ランクイベント
        OtherComboLabel.text = string.Format(Daldatra.Localization.getText("text_combo_count"), PlayerinfoData.maxCombo);
        OtherDamageLabel.text = "[ffd11b]" + PlayerinfoData.maxDamage + "[-]";
        OtherQuestLabel.gameObject.SetActive(false);
        OtherQuestTitleLabel.gameObject.SetActive(false);
        
        // The full unit image goes to the same UnitFullTexture that the own-player path uses.
        TextureModel textureModel = TextureListModel.GetTextureModel("unit/full", PlayerinfoData.leaderUnitData.unitMst.img +".png", true);
        if (textureModel != null)
        {
            UnitFullTexture.mainTexture = textureModel.Texture;
        }
        if (UnitBase != null && UnitFrame != null)
        {
            // Clears OtherUnitFrame and places a new UnitBase clone in it for the other player's
            // leader unit.
            foreach (Transform childTransform in OtherUnitFrame.transform)
            {
                GameObject.Destroy(childTransform.gameObject);
            }
            GameObject unitObj = NGUITools.AddChild(OtherUnitFrame, UnitBase);
            UnitBaseController unit = unitObj.GetComponent<UnitBaseController>();
            if (unit != null)
            {
                unit.UnitModel = PlayerinfoData.leaderUnitData;
                unit.Init();
            }
            unitObj.SetActive(true);
        }
    }

    // 画像ページへ
    public void OnImageButtonClicked()
    {
		// The static dataType is set before the switch so that it is already in place when the
		// image page opens.
		ImagePageController.dataType = ImagePageController.DataType.Playerinfo;
        
        Singleton<PageSwitchManager>.Instance.SwitchPage("image_page"
        , PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, null, null);
    }
    // ペンタグラムへ
    public void OnPentagramButtonClicked()
    {
		// The static BGM choice is reset to 0 before a clean load of the pentagram page, with
		// PentagramPagePretask passed to the switch.
		PentagramPageController.pentagramBGMToPlay = 0;
        // 引継ぎ設定
        Singleton<PageSwitchManager>.Instance.SwitchPage("pentagram_page"
                                                        , PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PentagramPagePretask(), null);
    }

    // キャンセル
    public void OnCancelButtonClicked()
    {
        // Ignored while a name or comment request is pending, so the popup cannot be closed under
        // an active request.
        if (disableCancelButton)
        {
            return;
        }
		if (NGUICamera != null)
		{
			// 1 << layer index builds the mask, so only objects on the Default layer get events
			// again.
			NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		}
        // フッターメニュー表示
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		// ポップアップの非表示
		InputPopup.SetActive(false);
		CommentInputPopup.SetActive(false);
		ReturnPopup.SetActive(false);
    }

	// 変更ボタンクリック
	public void OnChangeButtonClicked()
	{
		if (NGUICamera != null)
		{
			// Only the 2dPOPUP layer takes events while the popup is open, and the footer is moved
			// off its layer so it is hidden.
			NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		}
		// フッターメニュー非表示
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        // The native Escape button closes this popup through the same cancel path.
        RegistNativeButton(InputPopup, NativeButtonUtility.buttonType.Escape, OnCancelButtonClicked);
		InputPopup.SetActive(true);
		UserDataModel playerModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		// The field starts with the current name, and the default text is cleared so no hint text
		// shows in its place.
		UserNameInputLabel.text = playerModel.name;
		UserNameInput.defaultText = string.Empty;
	}
	
	// 挨拶変更ボタンクリック
	public void OnChangeCommentButtonClicked()
	{
		if (NGUICamera != null)
		{
			NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		}
		// フッターメニュー非表示
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        RegistNativeButton(CommentInputPopup, NativeButtonUtility.buttonType.Escape, OnCancelButtonClicked);
		CommentInputPopup.SetActive(true);
		UserDataModel playerModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		UserCommentInput.defaultText = string.Empty;
		UserCommentInput.value = playerModel.comment;
		// Comment input is allowed to wrap over two lines.
		UserCommentInputLabel.maxLineCount = 2;
		UserCommentInputLabel.multiLine = true;
	}

	// 名前変更の決定ボタンクリック
    public void OnConfirmButtonClicked()
    {
        // The collider is disabled to stop a second submit; onReceiveUserInfo enables it again.
        ConfirmButton.GetComponent<BoxCollider>().enabled = false;
        disableCancelButton = true;

        // The text sent is the label's text, which Update refills from the stored name when it is
        // blank.
        UserNameReq data = new UserNameReq(UserNameInputLabel.text);
        // Posts to /user/saveName as MsgPack; the comment confirm uses the same callback.
        MsgPackDataAPI dataAPI = MsgPackDataAPI.CreatePostConnection<UserNameReq, UserDataRes>("/user/saveName",
                                                   data, this.onReceiveUserInfo);

        Singleton<BasicConnectionUtility>.Instance.StartConnection(dataAPI);
    }

    public void OnCommentConfirmButtonClicked()
    {
        ConfirmCommentButton.GetComponent<BoxCollider>().enabled = false;
        disableCancelButton = true;

        UserCommentReq data = new UserCommentReq(UserCommentInputLabel.text);
        MsgPackDataAPI dataAPI = MsgPackDataAPI.CreatePostConnection<UserCommentReq, UserDataRes>("/user/saveComment",
                                                   data, this.onReceiveUserInfo);

        Singleton<BasicConnectionUtility>.Instance.StartConnection(dataAPI);
    }

    /// <summary>
    /// Both name and comment are copied from the reply, so either request refreshes both. On
    /// failure the reply's error message is shown in ReturnPopup, and the camera stays on the popup
    /// layer until ReturnButton runs the cancel path.
    /// </summary>
    private void onReceiveUserInfo(UserDataRes res)
    {
        if (res.header.IsSuccess())
        {
            UserDataModel playerModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
            if (playerModel != null)
            {
                playerModel.name = res.user.name;

                playerModel.comment = res.user.comment;
            }
            // 変更したデータを反映
            PlayerinfoData.userData = res.user;
            UserNameLabel.text = res.user.name;
            CommentLabel.text = res.user.comment;

			InputPopup.SetActive(false);
			CommentInputPopup.SetActive(false);

            // Puts input back on the default layer and shows the footer menu, the same as a
            // cancel.
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        }
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);

            CommentInputPopup.SetActive(false);
            InputPopup.SetActive(false);

            ReturnPopupLabel.text = res.header.errorMessage;
            ReturnPopup.SetActive(true);
        }
        // Both confirm colliders and the cancel lock are released whatever the result.
        ConfirmCommentButton.GetComponent<BoxCollider>().enabled = true;
        ConfirmButton.GetComponent<BoxCollider>().enabled = true;
        disableCancelButton = false;
    }

    private void OnBackButtonClicked()
    {
        // Returns to the page taken from the history in Awake, with a fade and a clean load.
        Singleton<PageSwitchManager>.Instance.SwitchPage(otherUserReturnPage, PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean, null, null);
    }
}
