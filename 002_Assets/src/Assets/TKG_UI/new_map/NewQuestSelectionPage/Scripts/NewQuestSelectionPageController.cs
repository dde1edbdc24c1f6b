/*
 * Runs a quest selection page that shows the player's stamina and rank, plus any pending skill
 * unlock or clear reward popup. It reads user, battle and selection models from DataBase, and
 * clears each popup's data after showing it. Popups point the NGUI camera's rendering and input at
 * the 2dPOPUP layer, and closing the energy window restores the Default layer. Input is often
 * blocked first by setting the event mask to LAYER_NONE, and coroutines later unblock it. When the
 * player returns from a chosen quest, the grid is recentered after a few frames and then either
 * opens friend selection or shows an energy popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewQuestSelectionPageController : UIControllerBase
{
	public GameObject NGUICamera;

	public GameObject Front2DCamera;

	public GameObject clearShowButton;

	public GameObject energyYesButton;

	public GameObject energyNoButton;

	public GameObject energyOKButton;

	public GameObject yesToShopButton;

	public GameObject noToShopButton;

	public GameObject maxEnergyOKButton;

	public GameObject rewardOKButton;

	public GameObject presentBoxButton;

	public GameObject treasureGetAnim;

	public GameObject treasureGetAnimDe;

	public GameObject treasureGetAnimFr;
	
	public GameObject treasureGetAnimBgFr;

	public GameObject skillWindow;

	public GameObject energyWindow;
	
	public GameObject itemIconRoot;
	
	public GameObject itemIconPrefab;

	/// <summary>
	/// Last object the centering component reported, so OnQuestSelected reacts only when the
	/// centered quest changes.
	/// </summary>
	private GameObject currentCenter;

	public GameObject blackTexture;
	
	public UIGrid questUIGrid;
	
	public UILabel titleLabel;
	
	public UILabel messageLabel;
	
	public UILabel messageLabel2;
	
	public UILabel skillLabel;
	
	public UISlider slider;
	
	public UILabel rankLabel;
	
	public UILabel labelApTime;
	
	public UILabel aPLabel;
	
	public UILabel energyTitleLabel;
	
	public UILabel energyLabel;
	
	public UILabel areaName;
	
	public UIGradientLabel questClearLabel;

	private bool show_clear_quest = true;
	
	private bool noSubQuest;

	private bool afterCreateGrid;
	
	private UserDataModel userData;
	
	private BattleDataModel battleData;
	
	private BattleEffectModel battleEffectData;
	
	private QuestDataModel currentQuest;

	public CustomUICenterOnChild UICOC;

	/// <summary>
	/// Seconds between stamina label refreshes in Update.
	/// </summary>
	private float staminaUpdateInterval = 0.5f;

	/// <summary>
	/// Time since the last label refresh; reset to 0 after each UpdateStamina call.
	/// </summary>
	private float staminaTimer;

	/// <summary>
	/// Seconds into the current recovery interval, seeded from userData.elapsedSecond in OnEnable
	/// and reset to 0 whenever one recovery is applied.
	/// </summary>
	private float staminaUpdateTimer;

	/// <summary>
	/// Length of one recovery interval in seconds, copied from userData.staminaRecoveryIntervalSec
	/// in OnEnable.
	/// </summary>
	private float staminaIntervalSecond;

	private static Dictionary<string, int> aaa;


	private void Awake()
	{
		// During the second quest tutorial all UI input is blocked here, and OnEnable unblocks it
		// later through EnableCamera.
		if (TutorialManager.IsSecondQuest() && NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		if (!(clearShowButton != null))
		{
			return;
		}
		// When the map can't be opened yet, the clear button gets no handler and is grayed out
		// along with its label.
		if (!TutorialManager.CanOpenMap())
		{
			UnregistUIButton(clearShowButton);
			clearShowButton.GetComponentInChildren<UISprite>().color = Color.gray;
			questClearLabel.GetComponent<UIGradientLabel>().color = Color.gray;
			return;
		}
		// The 0.5 second delay is passed to RegistUIButton along with the click trigger.
		float startDelayTime = 0.5f;
		RegistUIButton(clearShowButton, "OnClearShowButtonClicked", UIButtonMessage.Trigger.OnClick, startDelayTime);
	}

	private void OnEnable()
	{
		// Blocks all UI input first; the tutorial and recenter paths below unblock it again after
		// their delays.
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		// Must run before anything below that reads userData, since it is the call that loads that
		// field.
		ShowUserStatus();
		// Shows the skill popup if one is pending, otherwise falls through to the reward check, so
		// at most one of the two popups opens here.
		CheckSkill();
		if (TutorialManager.IsSecondQuest())
		{
			// The grid can't be dragged and no quest can be tapped; after 1 s the SecondQuestStart
			// status is sent, then the overlay loads and input returns one second later.
			questUIGrid.transform.parent.GetComponent<UIDraggablePanel>().enabled = false;
			foreach (Transform item in questUIGrid.gameObject.transform)
			{
				item.gameObject.GetComponent<BoxCollider>().enabled = false;
			}
			CoroutineUtility.Instance.WaitAndExecute(1f, delegate
			{
				TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.SecondQuestStart, delegate(APIRequestBase api)
				{
					BasicConnectionUtility.Instance.StartConnection(api, delegate
					{
						PageSwitchManager.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
						StartCoroutine(EnableCamera());
					}, PageSwitchManager.Effect.None);
				});
			});
		}
		CheckIfTutorial();
		BattleSelectedModel bsm = BattleSelectedModel.Get();
		// The first 5 frame wait lets the grid settle before Recenter, and the 30 further frames
		// pass before the stamina decision; ButtonUtility.IsWorking stays true for the whole wait.
		if (bsm.IsReturn)
		{
			ButtonUtility.Instance.IsWorking = true;
			if (NGUICamera != null)
			{
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			}
			CoroutineUtility.Instance.WaitFramesAndExecute(5, delegate
			{
				UICOC.Recenter(bsm.selectedIndex);
				CoroutineUtility.Instance.WaitFramesAndExecute(30, delegate
				{
					ButtonUtility.Instance.IsWorking = false;
					bsm.battleType = BattleType.Normal;
					bsm.questStepId = bsm.stapData.questStepId;
					bsm.questStepStatus = bsm.stapData.stepStatus;
					// A cost above the maximum can never be paid, so that case is checked before
					// current stamina. Example with max 50 and current 20: cost 60 shows the max
					// popup, cost 30 shows the buy popup, and cost 15 opens friend selection.
					if (bsm.stapData.useStamina > userData.staminaMax)
					{
						ShowMaxStaminaNotEnough();
					}
					else if (bsm.stapData.useStamina > userData.stamina)
					{
						ShowBuyEnergyWindow();
					}
					else
					{
						PageSwitchManager.Instance.SwitchPage("friend_select_page", PageSwitchManager.Effect.InPageLoading, PageSwitchManager.LoadType.Additional, new FriendSelectPretask(true));
					}
					// Clearing and saving the flag keeps the next enable from repeating this path.
					bsm.IsReturn = false;
					DataBase.Instance.SetModel<BattleSelectedModel>(bsm);
				});
			});
		}
		// A banner jump or a remembered index also recenters the grid, and EnableDefaultCamera
		// restores input after 1 s.
		if (bsm.IsBanner || bsm.selectedIndex > 0)
		{
			ButtonUtility.Instance.IsWorking = true;
			if (NGUICamera != null)
			{
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			}
			CoroutineUtility.Instance.WaitFramesAndExecute(5, delegate
			{
				UICOC.Recenter(bsm.selectedIndex);
				ButtonUtility.Instance.IsWorking = false;
				bsm.IsBanner = false;
			});
			StartCoroutine(EnableDefaultCamera());
		}
		// Seeds the local regeneration clock so the countdown continues from the server's elapsed
		// time.
		staminaIntervalSecond = userData.staminaRecoveryIntervalSec;
		staminaUpdateTimer = userData.elapsedSecond;
		// Tutorial step 333 shows its overlay with page input blocked.
		if (TutorialManager.CanShowMapTutorial() && TutorialManager.ppt_id == 333)
		{
			if (NGUICamera != null)
			{
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			}
			PageSwitchManager.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
		}
		areaName.text = bsm.areaName;
		SetAtlasTexture(false);
		SetLabelText(false);
	}

	private void Update()
	{
		// The recovery clock advances every frame, but labels are refreshed only every
		// staminaUpdateInterval.
		staminaUpdateTimer += Time.deltaTime;
		staminaTimer += Time.deltaTime;
		if (staminaTimer > staminaUpdateInterval)
		{
			UpdateStamina();
			staminaTimer = 0f;
		}
	}

	private void UpdateStamina()
	{
		if (userData.stamina < userData.staminaMax)
		{
			labelApTime.gameObject.SetActive(true);
			// At most one staminaRecoveryVal is added per refresh, and the timer resets to 0,
			// dropping any overshoot past the interval.
			if (staminaUpdateTimer > staminaIntervalSecond)
			{
				userData.stamina += userData.staminaRecoveryVal;
				staminaUpdateTimer = 0f;
			}
			// Remaining time is truncated to whole seconds. Example: with an interval of 300 and a
			// timer of 123.7, this gives 176, shown as 2 minutes 56 seconds.
			int seconds = (int)(staminaIntervalSecond - staminaUpdateTimer);
			System.TimeSpan timeSpan = new System.TimeSpan(0, 0, seconds);
			labelApTime.text = string.Format(Daldatra.Localization.getText("text_stamina_time"), timeSpan.Minutes, timeSpan.Seconds);
		}
		else
		{
			labelApTime.gameObject.SetActive(false);
		}
		aPLabel.text = string.Format(Daldatra.Localization.getText("text_stamina_gauge"), userData.stamina, userData.staminaMax);
		slider.value = (float)userData.stamina / (float)userData.staminaMax;
	}

	public void ShowUserStatus()
	{
		// Caches the user model for the rest of the class; if it is null, the labels keep their
		// previous text.
		userData = DataBase.Instance.GetModel<UserDataModel>();
		if (userData != null)
		{
			labelApTime.gameObject.SetActive(false);
			aPLabel.text = string.Format(Daldatra.Localization.getText("text_stamina_gauge"), userData.stamina, userData.staminaMax);
			rankLabel.text = string.Format(Daldatra.Localization.getText("text_info_rank"), userData.level);
			slider.value = (float)userData.stamina / (float)userData.staminaMax;
		}
	}

	public void CheckSkill()
	{
		battleEffectData = DataBase.Instance.GetModel<BattleEffectModel>();
		// The skill popup opens only for a skill id other than 0, and the unlock is cleared and
		// saved so it appears once; the reward check is not reached on this enable.
		if (battleEffectData != null && battleEffectData.unlockSkill != null && battleEffectData.unlockSkill.skillMstId != 0)
		{
			skillLabel.text = string.Format(Daldatra.Localization.getText("text_unit_skill_get"), battleEffectData.unlockSkill.unitName, System.Environment.NewLine, battleEffectData.unlockSkill.name, System.Environment.NewLine);
			ShowSkillWindow();
			battleEffectData.unlockSkill = null;
			DataBase.Instance.SetModel<BattleEffectModel>(battleEffectData);
		}
		else
		{
			CheckReward();
		}
	}

	public void ShowSkillWindow()
	{
		// Both layers are drawn but only 2dPOPUP receives events, so the page behind stays visible
		// but can't be touched.
		NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("2dPOPUP") | 1 << LayerMask.NameToLayer("Default");
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		skillWindow.SetActive(true);
	}

	public void CheckReward()
	{
		battleEffectData = DataBase.Instance.GetModel<BattleEffectModel>();
		battleData = DataBase.Instance.GetModel<BattleDataModel>();
		// Any of these early returns means no reward popup: no battle data, battle type 2, 3 or 5,
		// quest 90005, no effect data or reward, reward kind 0, or an item type or id of 0.
		if (battleData == null)
		{
			return;
		}
		if (battleData.battleType == 5 || battleData.battleType == 3 || battleData.battleType == 2)
		{
			return;
		}
		if (battleData.questId == 90005)
		{
			return;
		}
		if (battleEffectData == null)
		{
			return;
		}
		if (battleEffectData.clearCompReward == null)
		{
			return;
		}
		if (battleEffectData.rewardKind == 0)
		{
			return;
		}
		if (battleEffectData.clearCompReward.itemType == 0)
		{
			return;
		}
		if (battleEffectData.clearCompReward.itemId == 0)
		{
			return;
		}
		string text;
		// Reward kind 1 uses the clear item texts; any other kind other than 0 uses the completion
		// texts.
		if (battleEffectData.rewardKind == 1)
		{
			titleLabel.text = Daldatra.Localization.getText("text_quest_clear_item");
			messageLabel2.text = string.Format(Daldatra.Localization.getText("text_15_1800"), System.Environment.NewLine);
			text = Daldatra.Localization.getText("text_15_1801");
		}
		else
		{
			titleLabel.text = Daldatra.Localization.getText("text_15_1802");
			messageLabel2.text = string.Format(Daldatra.Localization.getText("text_15_1803"), System.Environment.NewLine);
			text = Daldatra.Localization.getText("msg_completion_item_get");
		}
		string arg;
		// For types 3, 5, 6 and 7, itemId is passed as the count argument beside the name; type 4
		// uses "Gold". Example: type 4 with itemId 500 formats text_item_count with "Gold" and
		// 500, and any other type shows the name alone.
		switch (battleEffectData.clearCompReward.itemType)
		{
		default:
			arg = battleEffectData.clearCompReward.name;
			break;
		case 3:
		case 5:
		case 6:
		case 7:
			arg = string.Format(Daldatra.Localization.getText("text_item_count"), battleEffectData.clearCompReward.name, battleEffectData.clearCompReward.itemId);
			break;
		case 4:
			arg = string.Format(Daldatra.Localization.getText("text_item_count"), "Gold", battleEffectData.clearCompReward.itemId);
			break;
		}
		messageLabel.text = string.Format(text, System.Environment.NewLine, battleData.questName, arg);
		// Old icons are removed first so the window holds exactly one reward icon.
		GameObjectUtility.ClearChildren(itemIconRoot.gameObject);
		GameObject gameObject = GameObjectUtility.AddChild(itemIconRoot.gameObject, itemIconPrefab);
		ItemIconController component = gameObject.GetComponent<ItemIconController>();
		component.CategoryId = battleEffectData.clearCompReward.itemType;
		component.ObjectId = battleEffectData.clearCompReward.itemId;
		component.CardImg = battleEffectData.clearCompReward.unitImg;
		component.Init();
		// The reward is cleared and saved so it won't be shown again on a later enable.
		battleEffectData.clearCompReward = null;
		DataBase.Instance.SetModel<BattleEffectModel>(battleEffectData);
		ShowRewardWindow();
	}

	public void ShowRewardWindow()
	{
		NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("2dPOPUP") | 1 << LayerMask.NameToLayer("Default");
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		// German and French each get their own animation, and every other language code gets the
		// default one.
		switch (Daldatra.Localization.getLanguageCode())
		{
		default:
			treasureGetAnim.SetActive(true);
			break;
		case "de":
			treasureGetAnimDe.SetActive(true);
			break;
		case "fr":
			treasureGetAnimFr.SetActive(true);
			break;
		}
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}

	private IEnumerator EnableCamera()
	{
		// After one second, input is enabled for both the Default and 2DPOPUP layers.
		yield return new WaitForSeconds(1f);
		if (NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT | 1 << Config.LAYER_2DPOPUP;
		}
	}

	private IEnumerator EnableDefaultCamera()
	{
		yield return new WaitForSeconds(1f);
		// While the skill popup is open, only the popup layer gets input, so the page behind stays
		// inert.
		if (NGUICamera != null && !skillWindow.activeSelf)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT | 1 << Config.LAYER_2DPOPUP;
		}
		else
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		}
	}

	public void CheckIfTutorial()
	{
		QuestDataModel[] model = DataBase.Instance.GetModel<QuestDataModel[]>();
		// Reads model[0], so the quest array must be non-null and non-empty. For area 4 during the
		// first map release, the clear button is disabled and the tutorial is moved to step 300.
		if (TutorialManager.IsReleaseFirstMap() && model[0].areaId == 4)
		{
			UnregistUIButton(clearShowButton);
			clearShowButton.GetComponentInChildren<UISprite>().color = Color.gray;
			questClearLabel.GetComponent<UIGradientLabel>().color = Color.gray;
			TutorialManager.showingPpt = -1;
			TutorialManager.ppt_id = 300;
		}
	}

	public void ShowMaxStaminaNotEnough()
	{
		NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("2dPOPUP") | 1 << LayerMask.NameToLayer("Default");
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		energyTitleLabel.text = Daldatra.Localization.getText("text_13_669");
		energyLabel.text = string.Format(Daldatra.Localization.getText("text_13_670"), System.Environment.NewLine, System.Environment.NewLine);
		// Only the max OK button stays visible, and Escape is routed to the same close handler.
		energyYesButton.SetActive(false);
		energyNoButton.SetActive(false);
		energyOKButton.SetActive(false);
		yesToShopButton.SetActive(false);
		noToShopButton.SetActive(false);
		maxEnergyOKButton.SetActive(true);
		energyWindow.SetActive(true);
		RegistNativeButton(energyWindow, NativeButtonUtility.buttonType.Escape, OnEnergyNoButtonClicked);
	}

	public void ShowBuyEnergyWindow()
	{
		NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("2dPOPUP") | 1 << LayerMask.NameToLayer("Default");
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		energyTitleLabel.text = Daldatra.Localization.getText("text_not_enough_stamina");
		// Format arguments in order: recovery cost, two newlines, then the player's coin count.
		energyLabel.text = string.Format(Daldatra.Localization.getText("msg_stamina_refill_stone"), userData.staminaRecoveryCost, System.Environment.NewLine, System.Environment.NewLine, userData.coin);
		energyYesButton.SetActive(true);
		energyNoButton.SetActive(true);
		energyOKButton.SetActive(false);
		yesToShopButton.SetActive(false);
		noToShopButton.SetActive(false);
		maxEnergyOKButton.SetActive(false);
		energyWindow.SetActive(true);
		RegistNativeButton(energyWindow, NativeButtonUtility.buttonType.Escape, OnEnergyNoButtonClicked);
	}

	public void OnEnergyNoButtonClicked()
	{
		// Restores Default layer drawing and input and the footer layer, then hands Escape back to
		// the map button.
		NGUICamera.GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Default");
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		energyWindow.SetActive(false);
		RegistNativeButton(base.gameObject, NativeButtonUtility.buttonType.Escape, OnMapButtonClicked);
	}

	public void OnMapButtonClicked()
	{
		if (NGUICamera != null)
		{
			// Both cameras stop drawing and input is blocked before the clean page load begins.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			NGUICamera.GetComponent<Camera>().cullingMask = 1 << Config.LAYER_NONE;
			Front2DCamera.GetComponent<Camera>().cullingMask = 1 << Config.LAYER_NONE;
		}
		// Tutorial step 301 moves to 331 when leaving for the area page.
		if (TutorialManager.ppt_id == 301)
		{
			TutorialManager.ppt_id = 331;
		}
		BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
		string pageName = "area_page";
		PageSwitchManager.Instance.SwitchPage(pageName, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask(battleSelectedModel.fieldId, battleSelectedModel.worldId, false));
	}

	public void OnClearShowButtonClicked()
	{
		Debug.Log("aaaaa");
	}

	public void OnQuestSelected()
	{
		// Runs only when the centered object changes, then restarts the black overlay fade from 0
		// to 1 using the tween's configured duration.
		if (currentCenter != UICOC.centeredObject)
		{
			SetSubQuestBossSprite(false);
			currentCenter = UICOC.centeredObject;
			TweenAlpha tweenAlpha = blackTexture.GetComponent<TweenAlpha>();
			tweenAlpha = UITweener.Begin<TweenAlpha>(blackTexture.gameObject, tweenAlpha.duration);
			tweenAlpha.from = 0f;
			tweenAlpha.to = 1f;
			tweenAlpha.delay = 0f;
			tweenAlpha.Play();
			afterCreateGrid = false;
		}
	}

	private void SetSubQuestBossSprite(bool enable)
	{
	}
}
