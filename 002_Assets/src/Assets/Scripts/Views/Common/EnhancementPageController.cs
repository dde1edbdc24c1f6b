/*
 * Runs a unit enhancement screen: the player picks target values for a unit's level, super skill
 * level and esoteric skill level, previews the resulting stats and costs, and submits the change
 * to the server. The pending targets live in _level, _SuperSkillLevel and _EsotericSkillLevel. The
 * unit's stored values come from the UnitSelectedModel held in DataBase, and every cost, label and
 * button state comes from comparing the two. Each plus or minus handler moves one target by one
 * step, then calls CheckEnhancement to rebuild the preview, the Check*Level methods to set the
 * step buttons, and an Update*ProgressBar method to animate a gauge. OnEnhanceButtonClicked sends
 * the exp differences, and OnReceiveUnitPowerUpInfo stores the returned unit and calls Init, which
 * resets the targets to the unit's new values. While the first-enhancement tutorial is active,
 * only the plus and enhance buttons are wired, and OnPlusButtonClicked and OnPowerUpFinish limit
 * and drive the flow.
 */
using System;
using System.Collections;
using UnityEngine;
using Daldatra;

/// <summary>
/// Enhancement page controller.
/// </summary>
public class EnhancementPageController : UIControllerBase
{
	/// <summary>
	/// スーパースキル強化可能なユーザの最小レベル
	/// </summary>
	private const int SUPER_SKILL_USER_LEVEL_LIMIT = 10;
	
	/// <summary>
	/// エソテリックスキル強化可能なユーザの最小レベル
	/// </summary>
	private const int ESOTERIC_SKILL_USER_LEVEL_LIMIT = 10;
	
	/// <summary>
	/// スーパースキルの１レベルでの必要Pt
	/// ※PHP定数SUPER_SKILL_POINT_VALと連動
	/// </summary>
	private const int SUPER_SKILL_POINT_VAL = 5;

	/// <summary>
	/// エソテリックスキルの１レベルでの必要Pt
	/// ※PHP定数SUPER_SKILL_POINT_VALと連動
	/// </summary>
	private const int ESOTERIC_SKILL_POINT_VAL = 42;
	
	/// <summary>
	/// The unit base.
	/// </summary>
	public GameObject UnitBase;
	
	/// <summary>
	/// The color of the disable.
	/// </summary>
	public Color DisableColor;
	
	/// <summary>
	/// The plus button.
	/// </summary>
	public GameObject PlusButton;
	
	/// <summary>
	/// The minus button.
	/// </summary>
	public GameObject MinusButton;
	
	/// <summary>
	/// The sale button.
	/// </summary>
	public GameObject SaleButton;
	
	/// <summary>
	/// The evolve button.
	/// </summary>
	public GameObject EvolveButton;
	
	/// <summary>
	/// The enhance button.
	/// </summary>
	public GameObject EnhanceButton;
	
	/// <summary>
	/// The return button.
	/// </summary>
	public GameObject ReturnButton;
	
	/// <summary>
	/// The enhancement unit select button.
	/// </summary>
	public GameObject EnhancementUnitSelectButton;
	
	/// <summary>
	/// The base change button.
	/// </summary>
	public GameObject BaseChangeButton;
	
	/// <summary>
	/// The help button.
	/// </summary>
	public GameObject HelpButton;
	
	/// <summary>
	/// The help window.
	/// </summary>
	public GameObject HelpWindow;
	
	/// <summary>
	/// The help close button.
	/// </summary>
	public GameObject HelpCloseButton;
	
	/// <summary>
	/// The story popup close button.
	/// </summary>
	public GameObject StoryPopupCloseButton;
	
	/// <summary>
	/// The unit trans.
	/// </summary>
	public Transform UnitTrans;
	
	/// <summary>
	/// The label lv.
	/// </summary>
	public UILabel LabelLv;
	
	/// <summary>
	/// The label hp.
	/// </summary>
	public UILabel LabelHp;
	
	/// <summary>
	/// The label atk.
	/// </summary>
	public UILabel LabelAtk;
	
	/// <summary>
	/// The label atk name.
	/// </summary>
	public UILabel LabelAtkName;
	
	/// <summary>
	/// 使用するステータスのテキスト
	/// </summary>
	public UILabel LabelDef;
	
	/// <summary>
	/// The label super skill.
	/// </summary>
	public UILabel LabelSuperSkill;
	
	/// <summary>
	/// エソテリックスキルのテキスト
	/// </summary>
	public UILabel LabelEsotericSkill;
	
	/// <summary>
	/// The label point.
	/// </summary>
	public UILabel LabelPoint;
	
	/// <summary>
	///  Goldのテキスト
	/// </summary>
	public UILabel LabelGold;
	
	/// <summary>
	/// The label after lv.
	/// </summary>
	public UILabel LabelAfterLv;
	
	/// <summary>
	/// The label after hp.
	/// </summary>
	public UILabel LabelAfterHp;
	
	/// <summary>
	/// The label after atk.
	/// </summary>
	public UILabel LabelAfterAtk;
	
	/// <summary>
	/// The label after def.
	/// </summary>
	public UILabel LabelAfterDef;
	
	/// <summary>
	/// The label after super skill.
	/// </summary>
	public UILabel LabelAfterSuperSkill;
	
	/// <summary>
	/// エソテリックスキルの強化後テキスト
	/// </summary>
	public UILabel LabelAfterEsotericSkill;
	
	/// <summary>
	/// consume Ptのテキスト
	/// </summary>
	public UILabel LabelConsumePoint;
	
	/// <summary>
	/// consume Gold text.
	/// </summary>
	public UILabel LabelConsumeGold;
	
	/// <summary>
	/// The gauge effect.
	/// </summary>
	public GameObject GaugeEffect;
	
	/// <summary>
	/// The number of s object.
	/// </summary>
	public GameObject[] NumS_Obj;
	
	/// <summary>
	/// The num_ s.
	/// </summary>
	public Texture2D[] Num_S;
	
	/// <summary>
	/// The num_ m.
	/// </summary>
	public Texture2D[] Num_M;
	
	/// <summary>
	/// The enhance effect.
	/// </summary>
	public GameObject EnhanceEffect;

	/// <summary>
	/// The enhance effect FR
	/// </summary>
	public GameObject EnhanceEffectFR;
	
	/// <summary>
	/// The pt bar.
	/// </summary>
	public GameObject PtBar;
	
	/// <summary>
	/// The スーパースキルpt bar.
	/// </summary>
	public GameObject SuperSkillPtBar;
	
	/// <summary>
	/// The エソテリックスキルpt bar
	/// </summary>
	public GameObject EsotericSkillPtBar;
	
	/// <summary>
	/// エソテリックスキルのptBarのobj
	/// </summary>
	public GameObject EsotericSkillPtBarObj;
	
	/// <summary>
	/// NGUI camera
	/// </summary>
	public GameObject NGUICamera;
	
	/// <summary>
	/// The popup contents.
	/// </summary>
	public GameObject PopupContents;
	
	/// <summary>
	/// The story popup.
	/// </summary>
	public GameObject StoryPopup;
	
	/// <summary>
	/// The popup story label.
	/// </summary>
	public UILabel PopupStoryLabel;
	
	/// <summary>
	/// The popup map label.
	/// </summary>
	public UILabel PopupMapLabel;
	
	/// <summary>
	/// The popup area label.
	/// </summary>
	public UILabel PopupAreaLabel;
	
	/// <summary>
	/// The super skill plus button.
	/// </summary>
	public GameObject SuperSkillPlusButton;
	
	/// <summary>
	/// The super skill minus button.
	/// </summary>
	public GameObject SuperSkillMinusButton;
	
	/// <summary>
	/// エソテリックスキルのプラスボタン
	/// </summary>
	public GameObject EsotericSkillPlusButton;
	
	/// <summary>
	/// エソテリックスキルのマイナスボタン
	/// </summary>
	public GameObject EsotericSkillMinusButton;
	
	/// <summary>
	/// The lock super skill object.
	/// </summary>
	public GameObject LockSuperSkillObj;
	
	/// <summary>
	/// エソテリックスキルのオブジェクト
	/// </summary>
	public GameObject LockEsotericSkillObj;
	
	/// <summary>
	/// The label super skill level.
	/// </summary>
	public UILabel LabelSuperSkillLevel;
	
	/// <summary>
	/// エソテリックスキルのテキスト
	/// </summary>
	public UILabel LabelEsotericSkillLevel;
	
	/// <summary>
	/// プログレスバー
	/// </summary>
	private UISlider slider;
	
	/// <summary>
	/// プログレスバー
	/// </summary>
	private UISlider slider_super_skill;
	
	/// <summary>
	/// プログレスバー
	/// </summary>
	private UISlider slider_esoteric_skill;
	
	/// <summary>
	/// ユーザーのレベル
	/// </summary>
	private int _user_level;

	/// <summary>
	/// レベル
	/// </summary>
	private int _level;
	
	/// <summary>
	/// スーパースキルのレベル
	/// </summary>
	private int _SuperSkillLevel;
	
	/// <summary>
	/// エソテリックスキルのレベル
	/// </summary>
	private int _EsotericSkillLevel;
	
	/// <summary>
	/// Ten gauge colours picked by GetProgressColor from the gap between a target level and the
	/// unit's stored level. Serializable, so the values are set in the Unity inspector on the
	/// ProgressColor field rather than in code.
	/// </summary>
	[Serializable]
	public class ProgressColorList
	{
		/// <summary>
		/// Used when the target equals the stored level, which is the state right after Init and
		/// after every minus press back to the start.
		/// </summary>
		public Color AddLevel00;
		public Color AddLevel01;
		public Color AddLevel02;
		public Color AddLevel03;
		public Color AddLevel04;
		public Color AddLevel05;
		public Color AddLevel06;
		public Color AddLevel07;
		public Color AddLevel08;
		/// <summary>
		/// Used for a gap of nine or more. It is also the switch default, so any value outside 0 to
		/// 8 ends up here.
		/// </summary>
		public Color AddLevel09;
	}
	
	/// <summary>
	/// プログレスバーの色リスト
	/// </summary>
	public ProgressColorList ProgressColor;
	
	/// <summary>
	/// Becomes true in OnPowerUpFinish after the first tutorial enhancement completes. From then
	/// on, OnPlusButtonClicked keeps the one-step tutorial limit even if IsFirstEnhancement
	/// changes, and the next OnPowerUpFinish takes the branch that ends the tutorial and switches
	/// to area_page.
	/// </summary>
	private bool hasEnhanced;
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// Regist click event
		if(TutorialManager.IsFirstEnhancement())
		{
			// Tutorial branch: only the plus and enhance buttons get handlers, so minus, the skill
			// buttons, sale, evolve, help and navigation do nothing during the first enhancement.
			if (PlusButton != null)
			{
				// Registered with the short overload, unlike the normal branch, which passes a
				// trigger and 0.1f for every level-step button.
				RegistUIButton(PlusButton, "OnPlusButtonClicked" );
			}
			if (EnhanceButton != null)
			{
				RegistUIButton(EnhanceButton, "OnEnhanceButtonClicked");
			}
			if(ReturnButton != null)
			{
				// The return button loses its collider and is greyed, so it gets no clicks at all
				// while the tutorial runs. OnEnable likewise skips registering the escape key in
				// this mode.
				ReturnButton.GetComponent<UnityEngine.BoxCollider>().enabled = false;
				ReturnButton.GetComponentInChildren<UISprite>().color = UnityEngine.Color.gray;
				ReturnButton.GetComponentInChildren<UIGradientLabel>().color = UnityEngine.Color.gray;
			}
		}
		else
		{
			if (PlusButton != null)
			{
				// The six step buttons (plus and minus for level, super skill and esoteric skill)
				// share the same trigger and 0.1f argument. The page-navigation buttons below use
				// the plain overload.
				RegistUIButton(PlusButton, "OnPlusButtonClicked", UIButtonMessage.Trigger.OnClick, 0.1f);
			}
			if (MinusButton != null)
			{
				RegistUIButton(MinusButton, "OnMinusButtonClicked", UIButtonMessage.Trigger.OnClick, 0.1f);
			}
			if (SuperSkillPlusButton != null)
			{
				RegistUIButton(SuperSkillPlusButton, "OnSuperSkillPlusButtonClicked", UIButtonMessage.Trigger.OnClick, 0.1f);
			}
			if (SuperSkillMinusButton != null)
			{
				RegistUIButton(SuperSkillMinusButton, "OnSuperSkillMinusButtonClicked",UIButtonMessage.Trigger.OnClick, 0.1f);
			}
			if (EsotericSkillPlusButton != null)
			{
				RegistUIButton(EsotericSkillPlusButton, "OnEsotericSkillPlusButtonClicked", UIButtonMessage.Trigger.OnClick, 0.1f);
			}
			if (EsotericSkillMinusButton != null)
			{
				RegistUIButton(EsotericSkillMinusButton, "OnEsotericSkillMinusButtonClicked",UIButtonMessage.Trigger.OnClick, 0.1f);
			}
			if (SaleButton != null)
			{
				RegistUIButton(SaleButton, "OnSaleButtonClicked");
			}
			if (EvolveButton != null)
			{
				RegistUIButton(EvolveButton, "OnEvolveButtonClicked");
			}
			if (EnhanceButton != null)
			{
				RegistUIButton(EnhanceButton, "OnEnhanceButtonClicked");
			}
			if (ReturnButton != null)
			{
				RegistUIButton(ReturnButton, "OnReturnButtonClicked");
			}
			if (EnhancementUnitSelectButton != null)
			{
				RegistUIButton(EnhancementUnitSelectButton, "OnEnhancementUnitSelectButtonClicked");
			}
			if(BaseChangeButton != null)
			{
				// The base-change button goes to the same handler as the unit-select button, so
				// both lead back to the base card selection page.
				RegistUIButton(BaseChangeButton, "OnEnhancementUnitSelectButtonClicked");
			}
			if(HelpButton != null)
			{
				RegistUIButton(HelpButton, "OnHelpButtonClicked");
			}
			if(HelpCloseButton != null)
			{
				RegistUIButton(HelpCloseButton, "OnHelpCloseButtonClicked");
			}
			if(StoryPopupCloseButton != null)
			{
				RegistUIButton(StoryPopupCloseButton, "OnStoryPopupCloseButtonClicked");
			}
		}
		
		// The sliders are looked up once here. UpdateProgressBar, its two skill variants and the
		// iTween update callbacks use these cached references directly, so the bar objects must be
		// assigned for those paths to work.
		if (PtBar != null)
		{
			slider = PtBar.GetComponent<UISlider>();
		}
		if (SuperSkillPtBar != null)
		{
			slider_super_skill = SuperSkillPtBar.GetComponent<UISlider>();
		}
		if (EsotericSkillPtBar != null)
		{
			slider_esoteric_skill = EsotericSkillPtBar.GetComponent<UISlider>();
		}
	}
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	private void OnEnable()
	{
		SetAtlasTexture(false);
		SetLabelText(false);
		
		if(TutorialManager.IsFirstEnhancement())
		{
			// Sets the tutorial step id, then opens the tutorial overlay page additively after a
			// one-second delay. OnPowerUpFinish sets the same id again before it re-shows the
			// overlay.
			TutorialManager.ppt_id = 230;
			CoroutineUtility.Instance.WaitAndExecute(1.0f, () => {
				PageSwitchManager.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
			});
		}
		else
		{
			// 戻るボタンのレジスト(END)
			RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
		}
		
		// 初期化
		Init();
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	private void Init()
	{
		// UserDataModelを取得
		UserDataModel userData = DataBase.Instance.GetModel<UserDataModel>();
		
		// Without user or selection data, Init leaves every label and button as it was. Later
		// handlers that read the selection model without a null check would then meet the same
		// missing model.
		if (userData == null)
		{
			return;
		}
		
		// UnitListのいずれかのmodelからユニット情報を得る
		UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel<UnitSelectedModel>();
		
		if (unitSelectedModel == null)
		{
			return;
		}
		
		// The rest of Init expects unitModel and its master data (unitStatusMst, unitMst,
		// superSkillMst, esotericSkillMst) to be present.
		UnitSimpleModel unitModel = unitSelectedModel.unitModel;
		
		// ユニットキャラクター
		GameObject unitObj = CreateThumbnail(unitModel);
		// The new thumbnail object is written back into the shared selection model, so anything
		// that reads UnitSelectedModel.unit afterwards gets the object on screen now.
		unitSelectedModel.unit = unitObj;
		DataBase.Instance.SetModel<UnitSelectedModel>(unitSelectedModel);
		// Lv
		LabelLv.text = string.Format("{0}/{1}", unitModel.unitLevel, (unitModel.unitStatusMst.defaultMaxLevel + unitModel.unitStatusMst.addLevel * unitModel.limitBreakLevel));
		// ユーザのLvを取得
		_user_level = userData.level;
		// Lvを取得
		_level = unitModel.unitLevel;
		// スーパースキルのLvを取得
		_SuperSkillLevel = unitModel.unitSuperSkillLevel;
		// エソテリックスキルのLvを取得
		_EsotericSkillLevel = unitModel.unitEsotericSkillLevel;
		// Hp
		LabelHp.text = unitModel.hp.ToString();
		// Atk
		LabelAtk.text = unitModel.attack.ToString();
		// Atk
		LabelAtkName.text = unitModel.unitMst.battleType == (int)Consts.BATTLE_TYPE.REFILL ? Localization.getText("text_refill_level") : Localization.getText("text_13_199");
		// Def
		LabelDef.text = unitModel.defense.ToString();
		// スーパースキルのレベル
		LabelSuperSkillLevel.text = string.Empty;
		// スーパースキル
		LabelSuperSkill.text = getSuperSkillText(unitModel.unitSuperSkillLevel);
		// エソテリックスキルのレベル
		LabelEsotericSkillLevel.text = string.Empty;
		// A master max level below 1 marks a unit with no esoteric skill. Its current and after
		// labels show "-" instead of a percentage.
		if(unitSelectedModel.unitModel.unitMst.esotericSkillMst.maxLevel < 1)
		{
			// エソテリックスキル
			LabelEsotericSkill.text = "-";
		}
		else
		{
			// エソテリックスキル
			LabelEsotericSkill.text = getEsotericSkillText(unitModel.unitEsotericSkillLevel);
		}
		
		// 強化後のLv
		LabelAfterLv.text = string.Format("{0}/{1}", unitModel.unitLevel, (unitModel.unitStatusMst.defaultMaxLevel + unitModel.unitStatusMst.addLevel * unitModel.limitBreakLevel));
		
		// 強化後のHp
		LabelAfterHp.text = unitModel.hp.ToString();
		
		// 強化後のAtk
		LabelAfterAtk.text = unitModel.attack.ToString();
		
		// 強化後のDef
		LabelAfterDef.text = unitModel.defense.ToString();
		
		// 強化後のスーパースキル
		LabelAfterSuperSkill.text = getSuperSkillText(unitModel.unitSuperSkillLevel);
		
		// 強化後のエソテリックスキル
		if(unitSelectedModel.unitModel.unitMst.esotericSkillMst.maxLevel < 1)
		{
			// 強化後のエソテリックスキル
			LabelAfterEsotericSkill.text = "-";
		}
		else
		{
			// 強化後のエソテリックスキル
			LabelAfterEsotericSkill.text = getEsotericSkillText(unitModel.unitEsotericSkillLevel);
		}
		
		// Pt
		LabelPoint.text = userData.unitGrowthPoint.ToString();
		
		// consume Pt
		LabelConsumePoint.text = "0";
		
		// Goldのテキスト
		LabelGold.text = userData.virtualMoney.ToString();
		
		// consume Goldのテキスト
		LabelConsumeGold.text = "0";
		
		// 次のLvまで、あといくつ？
		UpdateNextPoint(_level);
		
		// Progress bar処理
		UpdateProgressBar(_level);
		
		// 次のスーパースキルLvまで、あといくつ？
		UpdateNextSuperSkillPoint(_SuperSkillLevel);
		
		// Progress bar処理 for スーパースキル
		UpdateSuperSkillProgressBar(_SuperSkillLevel);
		
		// 次のエソテリックスキルLvまで、あといくつ？
		UpdateNextEsotericSkillPoint(_EsotericSkillLevel);
		
		// Progress bar処理 for エソテリックスキル
		UpdateEsotericSkillProgressBar(_EsotericSkillLevel);
		
		// 強化ボタンを封じる
		UnregistUIButton(EnhanceButton);
		// The enhance button starts with no handler and no collider. The plus handlers add the
		// handler back on demand, and CheckEnhancement turns the collider on only when a valid,
		// affordable change is pending.
		EnhanceButton.collider.enabled                             = false;
		EnhanceButton.GetComponentInChildren<UISprite>().color     = DisableColor;
		
		// GaugeEffect のスプライトを非表示に
		GaugeEffect.SetActive(false);
		
		// スーパースキルの説明を非表示に
		LockSuperSkillObj.SetActive(userData.level < SUPER_SKILL_USER_LEVEL_LIMIT);
		
		// エソテリックスキルの説明を非表示に
		int maxLevel = unitSelectedModel.unitModel.unitMst.esotericSkillMst.maxLevel;
		// The esoteric lock overlay appears only when the unit has an esoteric skill and the user
		// is below the level limit. For units without one, UpdateNextEsotericSkillPoint has
		// already hidden the whole esoteric bar earlier in Init.
		LockEsotericSkillObj.SetActive(maxLevel >= 1 && userData.level < ESOTERIC_SKILL_USER_LEVEL_LIMIT);
		
		// The targets were just reset to the unit's stored values, so these checks leave the
		// enhance and minus buttons disabled, since cost is zero and nothing lies below the start.
		// They also rewrite the skill-level labels that were cleared above, except the esoteric
		// one when the unit has no esoteric skill.
		CheckEnhancement(_level, _SuperSkillLevel, _EsotericSkillLevel);
		CheckNextLevel(_level);
		CheckPreviousLevel(_level);
		CheckNextSuperSkillLevel(_SuperSkillLevel);
		CheckPreviousSuperSkillLevel(_SuperSkillLevel);
		CheckNextEsotericSkillLevel(_EsotericSkillLevel);
		CheckPreviousEsotericSkillLevel(_EsotericSkillLevel);
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		// 特に何もなし
	}
	
	/// <summary>
	/// 現在のレベルから次のレベルまであといくつ足りないか
	/// </summary>
	public void UpdateNextPoint(int targetLevel)
	{
		// Each Update*Point method reads the selection model afresh and returns at once when it is
		// missing.
		UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel<UnitSelectedModel>();
		if (unitSelectedModel == null)
		{
			return;
		}
		
		UnitSimpleModel nowUnit = unitSelectedModel.unitModel;

		// レアリティによって、maxのレベルを算出する
		int maxLevel = nowUnit.unitStatusMst.defaultMaxLevel + (nowUnit.unitStatusMst.addLevel * nowUnit.limitBreakLevel);
		
		// object for additional point
		int next_level = targetLevel + 1;
		
		// calcurate exp
		int exp = GetExpByRankLevel(nowUnit.unitMst.unitLevelRank, targetLevel);
		// At the unit's own level, the stored exp replaces the level threshold, so partial
		// progress inside the current level counts toward the next one.
		if(targetLevel == nowUnit.unitLevel)
		{
			exp = nowUnit.unitExp;
		}
		int next_exp = GetExpByRankLevel(nowUnit.unitMst.unitLevelRank, next_level) - exp;
	}
	
	/// <summary>
	/// 現在のレベルから次のスーパースキルLvまであといくつ足りないか
	/// </summary>
	public void UpdateNextSuperSkillPoint(int targetLevel)
	{
		UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel < UnitSelectedModel >();
		if (unitSelectedModel == null)
		{
			return;
		}
		
		UnitSimpleModel nowUnit = unitSelectedModel.unitModel;
		
		// レアリティによって、maxのレベルを算出する
		int maxLevel = nowUnit.unitMst.superSkillMst.maxLevel;
		
		// object for additional point
		int next_level = targetLevel + 1;
		
		// calcurate exp
		int exp = GetExpByRankSuperSkillLevel(nowUnit.unitMst.superSkillMst.superSkillRank, targetLevel);
		if(targetLevel == nowUnit.unitSuperSkillLevel)
		{
			exp = nowUnit.unitSuperSkillExp;
		}
		int next_exp = GetExpByRankSuperSkillLevel(nowUnit.unitMst.superSkillMst.superSkillRank, next_level) - exp;
	}
	
	/// <summary>
	/// 現在のレベルから次のエソテリックスキルLvまであといくつ足りないか
	/// </summary>
	public void UpdateNextEsotericSkillPoint(int targetLevel)
	{
		UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel < UnitSelectedModel >();
		if (unitSelectedModel == null)
		{
			return;
		}
		
		UnitSimpleModel nowUnit = unitSelectedModel.unitModel;
		
		// レアリティによって、maxのレベルを算出する
		int maxLevel = nowUnit.unitMst.esotericSkillMst.maxLevel;
		// For a unit without an esoteric skill, the esoteric bar and its lock are hidden.
		// CheckNextEsotericSkillLevel and CheckPreviousEsotericSkillLevel test this bar's active
		// flag and return early, so the esoteric buttons are then left untouched.
		if(maxLevel < 1)
		{
			EsotericSkillPtBarObj.SetActive(false);
			LockEsotericSkillObj.SetActive(false);
		}
		
		// object for additional point
		int next_level = targetLevel + 1;
		
		// calcurate exp
		int exp = GetExpByRankEsotericSkillLevel(nowUnit.unitMst.esotericSkillMst.esotericSkillRank, targetLevel);
		if(targetLevel == nowUnit.unitEsotericSkillLevel)
		{
			exp = nowUnit.unitEsotericSkillExp;
		}
		int next_exp = GetExpByRankEsotericSkillLevel(nowUnit.unitMst.esotericSkillMst.esotericSkillRank, next_level) - exp;
	}
	
	/// <summary>
	/// 増減に応じた、プログレスバーのアニメーション
	/// </summary>
	public void UpdateProgressBar(int targetLevel)
	{
		UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel<UnitSelectedModel>();
		if (unitSelectedModel == null)
		{
			return;
		}
		
		UnitSimpleModel nowUnit = unitSelectedModel.unitModel;
		
		// プログレスバーの色を変える
		UISprite gauge_img = slider.transform.FindChild("Foreground").gameObject.GetComponent<UISprite>();
		// The gap between target and stored level picks the gauge colour. It is 0 right after Init
		// and grows by one per plus press.
		int difference_level = targetLevel - nowUnit.unitLevel;
		gauge_img.color = GetProgressColor(difference_level);
		
		// 現状のレベルでの累積Pt
		int exp_limit = targetLevel - 1;
		// The calculation treats GetExpByRankLevel as the cumulative exp needed to reach a level.
		// With the target above the stored level, both the start and the user value become the
		// threshold of the level below the target, which makes max_exp equal _deffrent and leaves
		// the gauge at 1.0, a full bar.
		int user_exp_limit = GetExpByRankLevel(nowUnit.unitMst.unitLevelRank, exp_limit);
		
		// 指定したレベルでの累積Pt
		float target_exp_limit = 1.0f;
		// 先頭部分は常に0
		float target_start = 0.0f;
		
		// レベルが同じならゲージは減らないように
		if(targetLevel == nowUnit.unitLevel)
		{
			// At the stored level, the gauge shows real progress inside the current level.
			// Example: exp(5)=100, exp(6)=160, stored exp 130 give max_exp 60 and _deffrent 30, so
			// the bar fills to (60-30)/60 = 0.5.
			target_exp_limit = 0.0f;
			exp_limit = nowUnit.unitLevel;
			targetLevel = nowUnit.unitLevel + 1;
			user_exp_limit = nowUnit.unitExp;
		}
		// MinusSteps is the cumulative exp at the start of the level being drawn. Subtracting it
		// from the next threshold gives the span of that single level.
		int MinusSteps = GetExpByRankLevel(nowUnit.unitMst.unitLevelRank, exp_limit);
		
		
		int next_level = targetLevel;
		int total_exp  = GetExpByRankLevel(nowUnit.unitMst.unitLevelRank, next_level);
		// MaxLevelポイントー現レベルポイント
		int max_exp   = total_exp - MinusSteps;
		
		// MaxLevelポイントー使用しようとしているポイント
		int _deffrent = total_exp - user_exp_limit;
		
		// 現在累積を100%とした場合の累積の割合
		if(max_exp != _deffrent)
		{
			// Skipped when the two values are equal: at the stored level that means stored exp
			// sits exactly on the level threshold, so the bar stays at 0.0. Above the stored level
			// the bar stays at 1.0.
			target_exp_limit = (float)(max_exp - _deffrent) / (float)max_exp;
		}

		// アニメーションを設定
		iTween.ValueTo(base.gameObject, iTween.Hash("from", target_start, "to", target_exp_limit, "time", 0.5f, "easetype", iTween.EaseType.linear, "onupdate", "plusCallBack"));
	}
	
	/// <summary>
	/// 増減に応じた、プログレスバーのアニメーション for スーパースキル
	/// </summary>
	public void UpdateSuperSkillProgressBar(int targetLevel)
	{
		// Same calculation as UpdateProgressBar, using the super skill rank table, the stored
		// super skill level and exp, and the super skill slider.
		UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel < UnitSelectedModel >();
		if (unitSelectedModel == null)
		{
			return;
		}
		
		UnitSimpleModel nowUnit = unitSelectedModel.unitModel;
		
		// プログレスバーの色を変える
		UISprite gauge_img = slider_super_skill.transform.FindChild("Foreground").gameObject.GetComponent<UISprite>();
		int difference_level = targetLevel - nowUnit.unitSuperSkillLevel;
		// The colour follows the super skill gap only. The unit-level gauge keeps its own colour
		// from its own gap.
		gauge_img.color = GetProgressColor(difference_level);
		
		// 現状のレベルでの累積Pt
		int exp_limit = targetLevel - 1;
		int user_exp_limit = GetExpByRankSuperSkillLevel(nowUnit.unitMst.superSkillMst.superSkillRank, exp_limit);
		
		// 指定したレベルでの累積Pt
		float target_exp_limit = 1.0f;
		// 先頭部分は常に0
		float target_start = 0.0f;
		
		// レベルが同じならゲージは減らないように
		if(targetLevel == nowUnit.unitSuperSkillLevel)
		{
			// At the stored super skill level, the bar shows stored super skill exp as a fraction
			// of the span to the next super skill level. Above it, the bar is full.
			target_exp_limit = 0.0f;
			exp_limit = nowUnit.unitSuperSkillLevel;
			targetLevel = nowUnit.unitSuperSkillLevel + 1;
			user_exp_limit = nowUnit.unitSuperSkillExp;
		}
		int MinusSteps = GetExpByRankSuperSkillLevel(nowUnit.unitMst.superSkillMst.superSkillRank, exp_limit);
		
		
		int next_level = targetLevel;
		int total_exp  = GetExpByRankSuperSkillLevel(nowUnit.unitMst.superSkillMst.superSkillRank, next_level);
		// MaxLevelポイントー現レベルポイント
		int max_exp   = total_exp - MinusSteps;
		
		// MaxLevelポイントー使用しようとしているポイント
		int _deffrent = total_exp - user_exp_limit;
		
		// 現在累積を100%とした場合の累積の割合
		if(max_exp != _deffrent)
		{
			// Each call starts a new iTween value run from 0, so the bar refills from empty over
			// half a second on every press.
			target_exp_limit = (float)(max_exp - _deffrent) / (float)max_exp;
		}

		// アニメーションを設定
		iTween.ValueTo(base.gameObject, iTween.Hash("from", target_start, "to", target_exp_limit, "time", 0.5f, "easetype", iTween.EaseType.linear, "onupdate", "plusSuperSkillCallBack"));
	}
	
	/// <summary>
	/// 増減に応じた、プログレスバーのアニメーション for エソテリックスキル
	/// </summary>
	public void UpdateEsotericSkillProgressBar(int targetLevel)
	{
		// Same calculation again for the esoteric skill, using its rank table, stored level,
		// stored exp and slider.
		UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel < UnitSelectedModel >();
		if (unitSelectedModel == null)
		{
			return;
		}
		
		UnitSimpleModel nowUnit = unitSelectedModel.unitModel;
		
		// プログレスバーの色を変える
		UISprite gauge_img = slider_esoteric_skill.transform.FindChild("Foreground").gameObject.GetComponent<UISprite>();
		int difference_level = targetLevel - nowUnit.unitEsotericSkillLevel;
		// For a unit without an esoteric skill, this still runs on the hidden bar, because Init
		// calls it whatever the master max level is.
		gauge_img.color = GetProgressColor(difference_level);
		
		// 現状のレベルでの累積Pt
		int exp_limit = targetLevel - 1;
		int user_exp_limit = GetExpByRankEsotericSkillLevel(nowUnit.unitMst.esotericSkillMst.esotericSkillRank, exp_limit);
		
		// 指定したレベルでの累積Pt
		float target_exp_limit = 1.0f;
		// 先頭部分は常に0
		float target_start = 0.0f;
		
		// レベルが同じならゲージは減らないように
		if(targetLevel == nowUnit.unitEsotericSkillLevel)
		{
			// At the stored esoteric level, the bar shows partial esoteric progress. Above it, the
			// same-level threshold trick in the general case gives 1.0.
			target_exp_limit = 0.0f;
			exp_limit = nowUnit.unitEsotericSkillLevel;
			targetLevel = nowUnit.unitEsotericSkillLevel + 1;
			user_exp_limit = nowUnit.unitEsotericSkillExp;
		}
		int MinusSteps = GetExpByRankEsotericSkillLevel(nowUnit.unitMst.esotericSkillMst.esotericSkillRank, exp_limit);
		
		
		int next_level = targetLevel;
		int total_exp  = GetExpByRankEsotericSkillLevel(nowUnit.unitMst.esotericSkillMst.esotericSkillRank, next_level);
		// MaxLevelポイントー現レベルポイント
		int max_exp   = total_exp - MinusSteps;
		
		// MaxLevelポイントー使用しようとしているポイント
		int _deffrent = total_exp - user_exp_limit;
		
		// 現在累積を100%とした場合の累積の割合
		if(max_exp != _deffrent)
		{
			target_exp_limit = (float)(max_exp - _deffrent) / (float)max_exp;
		}

		// アニメーションを設定
		iTween.ValueTo(base.gameObject, iTween.Hash("from", target_start, "to", target_exp_limit, "time", 0.5f, "easetype", iTween.EaseType.linear, "onupdate", "plusEsotericSkillCallBack"));
	}
	
	/// <summary>
	/// 増減に応じた、Gauge EFF Upate
	/// </summary>
	public void UpdateGaugeEffect(int targetLevel)
	{
		// Shows the level gain as up to three digit textures beside the gauge. Only the unit level
		// feeds this; skill changes never call it.
		UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel<UnitSelectedModel>();
		if (unitSelectedModel == null)
		{
			return;
		}
		
		UnitSimpleModel nowUnit = unitSelectedModel.unitModel;
		
		// Never negative: OnMinusButtonClicked stops at the stored level and the plus path only
		// increases _level. This matters because a leading minus sign would reach int.Parse as a
		// single "-" character.
		int level = targetLevel - nowUnit.unitLevel;
		
		string BuildStr = level.ToString();
		int[] intBuf = new int[BuildStr.Length];
		
		for(int count = 0; count < intBuf.Length; count ++)
		{
			 // Splits the decimal text of the gap into digits. For example, a gap of 12 becomes
			 // "12" and then [1, 2].
			 intBuf[count] = int.Parse( BuildStr.Substring( count ,  1 ) );
		}
		
		int x = 0;
		int y = 0;
		int z = 0;
		
		switch(intBuf.Length)
		{
		// Digits are right-aligned into x, y, z. A gap of 12 gives x=0, y=1, z=2, and a gap of 7
		// gives 0, 0, 7. Four or more digits match no case and leave all three at 0.
		case 3:
			x = intBuf[0];
			y = intBuf[1];
			z = intBuf[2];
			break;
		case 2:
			x = 0;
			y = intBuf[0];
			z = intBuf[1];
			break;
		case 1:
			x = 0;
			y = 0;
			z = intBuf[0];
			break;
		}

		// Each digit indexes Num_S directly, so the array needs entries 0 to 9 and NumS_Obj needs
		// at least three objects.
		NumS_Obj[0].renderer.material.mainTexture = Num_S[x];
		NumS_Obj[1].renderer.material.mainTexture = Num_S[y];
		NumS_Obj[2].renderer.material.mainTexture = Num_S[z];
		
		GaugeEffect.SetActive(false);
		// The digits are refreshed even at gap 0, but the effect object is shown only while the
		// target level is above the stored level.
		if(nowUnit.unitLevel < targetLevel)
		{
			GaugeEffect.SetActive(true);
		}
	}
	
	/// <summary>
	/// プラスボタンを押した際の処理
	/// </summary>
	public void OnPlusButtonClicked()
	{
		// Long-press handlers call this method directly without going through the collider, so
		// this check is what blocks steps while the help window or a Check method has disabled the
		// button.
		if(!PlusButton.GetComponent<UnityEngine.BoxCollider>().enabled)
			return;
		
		// 強化ボタンのイベントが入ってなかったら入れる
		if(!EnhanceButton.GetComponent<UICustomButtonMessage>())
		{
			RegistUIButton(EnhanceButton, "OnEnhanceButtonClicked");
		}
		
		// In the tutorial, a step is taken only while _level still equals the stored level, so the
		// target can rise by one level at most. The overlay is hidden, then shown again a second
		// later with a new step id.
		if(TutorialManager.IsFirstEnhancement() || hasEnhanced)
		{
			UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel<UnitSelectedModel>();
			if(unitSelectedModel != null && _level == unitSelectedModel.unitModel.unitLevel)
			{
				TutorialManager.ppt_id = 231;
				
				PageLoader.Instance.SetPageActive("tutorial_overlay_page", false);
				CoroutineUtility.Instance.WaitAndExecute(1.0f, () => {
					PageLoader.Instance.SetPageActive("tutorial_overlay_page", true);
				});
				
				_level ++;
				CheckEnhancement(_level, _SuperSkillLevel, _EsotericSkillLevel);
				CheckNextLevel(_level);
				CheckPreviousLevel(_level);
				UpdateProgressBar(_level);
				UpdateGaugeEffect(_level);
			}
		}
		else
		{
			// Normal path: one step up, then the same refresh chain that minus uses.
			// CheckNextLevel disables the button once the next level would pass the limit-break
			// maximum.
			_level ++;
			CheckEnhancement(_level, _SuperSkillLevel, _EsotericSkillLevel);
			CheckNextLevel(_level);
			CheckPreviousLevel(_level);
			UpdateProgressBar(_level);
			UpdateGaugeEffect(_level);
		}
	}
	
	/// <summary>
	/// スーパースキルプラスボタンを押した際の処理
	/// </summary>
	public void OnSuperSkillPlusButtonClicked()
	{
		if(!SuperSkillPlusButton.GetComponent<UnityEngine.BoxCollider>().enabled)
			return;

		//スーパースキル解禁条件を満たしていない場合は処理しない。
		if( _user_level < SUPER_SKILL_USER_LEVEL_LIMIT)
		{
			return;
		}
		
		
		// 強化ボタンのイベントが入ってなかったら入れる
		if(!EnhanceButton.GetComponent<UICustomButtonMessage>())
		{
			RegistUIButton(EnhanceButton, "OnEnhanceButtonClicked");
		}
		// Super skill steps refresh only the super skill gauge and buttons. The unit-level gauge
		// and digit effect stay as they are.
		_SuperSkillLevel ++;
		CheckEnhancement(_level, _SuperSkillLevel, _EsotericSkillLevel);
		CheckNextSuperSkillLevel(_SuperSkillLevel);
		CheckPreviousSuperSkillLevel(_SuperSkillLevel);
		UpdateSuperSkillProgressBar(_SuperSkillLevel);
	}
	
	/// <summary>
	/// エソテリックスキルプラスボタンを押した際の処理
	/// </summary>
	public void OnEsotericSkillPlusButtonClicked()
	{
		if(!EsotericSkillPlusButton.GetComponent<UnityEngine.BoxCollider>().enabled)
			return;

		//エソテリックスキル解禁条件を満たしていない場合は処理しない。
		if( _user_level < ESOTERIC_SKILL_USER_LEVEL_LIMIT)
		{
			// Same user-level gate as the super skill. The esoteric button check does not look at
			// user level either, and LockEsotericSkillObj covers the controls for low-level users.
			return;
		}
		
		// 強化ボタンのイベントが入ってなかったら入れる
		if(!EnhanceButton.GetComponent<UICustomButtonMessage>())
		{
			RegistUIButton(EnhanceButton, "OnEnhanceButtonClicked");
		}
		_EsotericSkillLevel ++;
		CheckEnhancement(_level, _SuperSkillLevel, _EsotericSkillLevel);
		CheckNextEsotericSkillLevel(_EsotericSkillLevel);
		CheckPreviousEsotericSkillLevel(_EsotericSkillLevel);
		UpdateEsotericSkillProgressBar(_EsotericSkillLevel);
	}
	
	/// <summary>
	/// マイナスボタンを押した際の処理
	/// </summary>
	public void OnMinusButtonClicked()
	{
		// The selection model is read before the collider check and used without a null test. The
		// minus handlers expect Init to have found it.
		UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel < UnitSelectedModel >();
		
		if(!MinusButton.GetComponent<UnityEngine.BoxCollider>().enabled)
			return;
		
		// もともと自分のレベルだったら処理しない
		if(_level == unitSelectedModel.unitModel.unitLevel)
			return;
		
		// Together with the guard above, this keeps _level from going below the stored level.
		// CheckEnhancement's cost figures and UpdateGaugeEffect's digit parsing both depend on
		// that.
		_level --;
		CheckEnhancement(_level, _SuperSkillLevel, _EsotericSkillLevel);
		CheckNextLevel(_level);
		CheckPreviousLevel(_level);
		UpdateProgressBar(_level);
		UpdateGaugeEffect(_level);
	}
	
	/// <summary>
	/// スーパースキルマイナスボタンを押した際の処理
	/// </summary>
	public void OnSuperSkillMinusButtonClicked()
	{
		UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel < UnitSelectedModel >();
		
		if(!SuperSkillMinusButton.GetComponent<UnityEngine.BoxCollider>().enabled)
			return;
		
		// もともと自分のレベルだったら処理しない
		if(_SuperSkillLevel == unitSelectedModel.unitModel.unitSuperSkillLevel)
			return;
		
		// Mirrors the plus handler: one super skill step down, bounded by the stored super skill
		// level, then the super skill refresh chain.
		_SuperSkillLevel --;
		CheckEnhancement(_level, _SuperSkillLevel, _EsotericSkillLevel);
		CheckNextSuperSkillLevel(_SuperSkillLevel);
		CheckPreviousSuperSkillLevel(_SuperSkillLevel);
		UpdateSuperSkillProgressBar(_SuperSkillLevel);
	}
	
	/// <summary>
	/// エソテリックスキルマイナスボタンを押した際の処理
	/// </summary>
	public void OnEsotericSkillMinusButtonClicked()
	{
		UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel < UnitSelectedModel >();
		
		if(!EsotericSkillMinusButton.GetComponent<UnityEngine.BoxCollider>().enabled)
			return;
		
		// もともと自分のレベルだったら処理しない
		if(_EsotericSkillLevel == unitSelectedModel.unitModel.unitEsotericSkillLevel)
			return;
		
		// Same for the esoteric skill. When the esoteric bar is hidden, the Check methods called
		// next return without touching the buttons.
		_EsotericSkillLevel --;
		CheckEnhancement(_level, _SuperSkillLevel, _EsotericSkillLevel);
		CheckNextEsotericSkillLevel(_EsotericSkillLevel);
		CheckPreviousEsotericSkillLevel(_EsotericSkillLevel);
		UpdateEsotericSkillProgressBar(_EsotericSkillLevel);
	}
	
	/// <summary>
	/// 売却ボタンを押した際の処理
	/// </summary>
	public void OnSaleButtonClicked()
	{
		// Switches to the sale page with a loading effect. The pretask object is handed to the
		// page switch to run for the new page.
		PageSwitchManager.Instance.SwitchPage("unit_sale_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new UnitSalePretask());
	}
	
	/// <summary>
	/// 進化ボタンを押した際の処理
	/// </summary>
	public void OnEvolveButtonClicked()
	{
		// Switches to the evolution material selection page in the same way, with its own pretask.
		PageSwitchManager.Instance.SwitchPage("evolution_material_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new EnvolutionMaterialCardSelectionPagePretask());
	}
	
	/// <summary>
	/// 強化ボタンを押した際の処理
	/// </summary>
	public void OnEnhanceButtonClicked()
	{
		// userModelを取得
		UserDataModel userModel = DataBase.Instance.GetModel < UserDataModel >();
		
		// unitlistを取得
		UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel < UnitSelectedModel >();
		
		// unitModelを取得
		if(userModel == null || unitSelectedModel == null)
		{
			return;
		}
		UnitSimpleModel unitModel = unitSelectedModel.unitModel;
		
		// diff
		int diff = _level - unitModel.unitLevel;
		int diff_skill = _SuperSkillLevel - unitModel.unitSuperSkillLevel;
		int diff_esoteric = _EsotericSkillLevel - unitModel.unitEsotericSkillLevel;
		
		// ボタン無効化
		EnhanceButton.collider.enabled                             = false;
		// The button is disabled before the request goes out, so a second tap cannot send a
		// duplicate power-up. Init turns it off again after the response.
		EnhanceButton.GetComponentInChildren<UISprite>().color     = DisableColor;
		
		// Overlay to FooterMenu
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		// All screen input is blocked during the request: the NGUI camera's event mask and the
		// footer camera mask are set to the none layer, and the footer menu is moved to the
		// default layer. The response handler, or closing the story popup, puts them back.
		FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

		// 変更値
		int addExp = 0;
		int addSuperSkillExp = 0;
		int addEsotericSkillExp = 0;
		
		// これから加算される経験値
		if(unitModel.unitLevel != _level)
		{
			// The amount sent is cumulative exp for the target level minus the unit's stored exp.
			// For example, exp(6)=160 and stored exp 130 give 30. An unchanged target sends 0.
			addExp = GetExpByRankLevel(unitModel.unitMst.unitLevelRank, _level) - unitModel.unitExp;
		}
		
		// これから加算されるスーパースキルの経験値
		if(unitModel.unitSuperSkillLevel != _SuperSkillLevel)
		{
			// Super skill exp uses its own rank table. The value sent is the raw exp difference,
			// not the weighted point cost that CheckEnhancement shows.
			addSuperSkillExp = GetExpByRankSuperSkillLevel(unitModel.unitMst.superSkillMst.superSkillRank, _SuperSkillLevel) - unitModel.unitSuperSkillExp;
		}
		
		// これから加算されるエソテリックスキルの経験値
		if(unitModel.unitEsotericSkillLevel != _EsotericSkillLevel)
		{
			addEsotericSkillExp = GetExpByRankEsotericSkillLevel(unitModel.unitMst.esotericSkillMst.esotericSkillRank, _EsotericSkillLevel) - unitModel.unitEsotericSkillExp;
		}
		
		// Api返信
		int time_stamp = DateTimeUtility.GetUnixTimeStampNow();
		// The request carries the unit id, the three exp differences and a Unix timestamp as query
		// parameters. The response goes to OnReceiveUnitPowerUpInfo.
		var query = string.Format("/unit/power_up?unit_data_id={0}&unit_growth_point={1}&super_skill_growth_point={2}&esoteric_skill_growth_point={3}&ts={4}", unitModel.unitDataId, addExp, addSuperSkillExp, addEsotericSkillExp, time_stamp);
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<UnitPowerUpRes>(query, OnReceiveUnitPowerUpInfo);
		// OnPowerUpFinish is passed as the completion callback. It does work only in the tutorial.
		Singleton<BasicConnectionUtility>.Instance.StartConnection(api, OnPowerUpFinish, PageSwitchManager.Effect.None);
	}
	
	/// <summary>
	/// 戻るボタンを押した際の処理
	/// </summary>
	public void OnReturnButtonClicked()
	{
		// The destination is read from page history first, so the pretask can be chosen by its
		// name. The entry is popped with true only after the switch has been requested.
		var pagePeek = PageRoot.PopHistory(false);
		
		ConnectionTask conactionTask = null;
		// Returning to the base card selection page reuses the enhancement pretask. Any other
		// destination gets the unit detail pretask.
		if(pagePeek == "enhancement_base_card_selection_page")
		{
			conactionTask           = new EnhancementPagePretask();
		}
		else
		{
			conactionTask = new UnitDetailPretask();
		}
		
		conactionTask.SetUnloadAssetBundleAll(false);
		// Clean load with a loading effect. The pretask was told not to unload all asset bundles
		// before the switch.
		PageSwitchManager.Instance.SwitchPage(pagePeek, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, conactionTask);
		PageRoot.PopHistory(true);
	}
	
	/// <summary>
	/// 強化する土台カード選択に戻るボタンを押した際の処理
	/// </summary>
	public void OnEnhancementUnitSelectButtonClicked()
	{
		// Prevent search page
		if(PageRoot.PeekHistory() == "enhancement_base_card_selection_page")
		{
			// When the history top is already the base selection page, the same pair of PopHistory
			// calls that the return handler makes is done here, so that entry is not left behind
			// when the page is loaded again.
			PageRoot.PopHistory(false);
			PageRoot.PopHistory(true);
		}
		PageSwitchManager.Instance.SwitchPage("enhancement_base_card_selection_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EnhancementPagePretask());
	}
	
	/// <summary>
	/// Opens help. The escape key is repointed to close it, the window's widgets fade in, the unit
	/// thumbnail is pushed 100 depth units forward, and all step buttons, base change and enhance
	/// lose their colliders. OnHelpCloseButtonClicked undoes each part.
	/// </summary>
	public void OnHelpButtonClicked()
	{
		HelpWindow.SetActive(true);
		
		RegistNativeButton(HelpWindow, NativeButtonUtility.buttonType.Escape, OnHelpCloseButtonClicked);
		
		UIWidget[] widget = HelpWindow.GetComponentsInChildren<UIWidget>();
		StartCoroutine(UIWidgetFadein(widget));
		
		// Must be paired with the -100 on close. Opening help twice without closing would move the
		// thumbnail widgets by 200.
		ChangeUnitObjectDepth(100);
		
		// ResetPress and disabling LongPressTrigger stop a press in progress from continuing to
		// fire steps while help is open.
		PlusButton.GetComponent<LongPressTrigger>().ResetPress();
		PlusButton.GetComponent<LongPressTrigger>().enabled = false;
		PlusButton.GetComponent<UnityEngine.BoxCollider>().enabled = false;
		MinusButton.GetComponent<UnityEngine.BoxCollider>().enabled = false;
		
		SuperSkillPlusButton.GetComponent<LongPressTrigger>().ResetPress();
		SuperSkillPlusButton.GetComponent<LongPressTrigger>().enabled = false;
		SuperSkillPlusButton.GetComponent<UnityEngine.BoxCollider>().enabled = false;
		SuperSkillMinusButton.GetComponent<UnityEngine.BoxCollider>().enabled = false;
		
		EsotericSkillPlusButton.GetComponent<LongPressTrigger>().ResetPress();
		EsotericSkillPlusButton.GetComponent<LongPressTrigger>().enabled = false;
		EsotericSkillPlusButton.GetComponent<UnityEngine.BoxCollider>().enabled = false;
		EsotericSkillMinusButton.GetComponent<UnityEngine.BoxCollider>().enabled = false;
		
		BaseChangeButton.GetComponent<UnityEngine.BoxCollider>().enabled = false;
		
		EnhanceButton.GetComponent<UnityEngine.BoxCollider>().enabled = false;
		EnhanceButton.GetComponentInChildren<UISprite>().color = UnityEngine.Color.white;
		
		HelpButton.SetActive(false);
	}
	
	/// <summary>
	/// Re-enables every step button, then lets CheckEnhancement and the CheckNext methods disable
	/// those that should not be usable at the current targets.
	/// </summary>
	public void OnHelpCloseButtonClicked()
	{
		HelpWindow.SetActive(false);
		
		ChangeUnitObjectDepth(-100);
		
		PlusButton.GetComponent<LongPressTrigger>().ResetPress();
		PlusButton.GetComponent<LongPressTrigger>().enabled = true;
		PlusButton.GetComponent<UnityEngine.BoxCollider>().enabled = true;
		// Minus colliders are not rechecked here. Their click handlers return early when the
		// target already equals the stored value.
		MinusButton.GetComponent<UnityEngine.BoxCollider>().enabled = true;
		
		SuperSkillPlusButton.GetComponent<LongPressTrigger>().ResetPress();
		SuperSkillPlusButton.GetComponent<LongPressTrigger>().enabled = true;
		SuperSkillPlusButton.GetComponent<UnityEngine.BoxCollider>().enabled = true;
		SuperSkillMinusButton.GetComponent<UnityEngine.BoxCollider>().enabled = true;
		
		EsotericSkillPlusButton.GetComponent<LongPressTrigger>().ResetPress();
		EsotericSkillPlusButton.GetComponent<LongPressTrigger>().enabled = true;
		EsotericSkillPlusButton.GetComponent<UnityEngine.BoxCollider>().enabled = true;
		EsotericSkillMinusButton.GetComponent<UnityEngine.BoxCollider>().enabled = true;
		
		BaseChangeButton.GetComponent<UnityEngine.BoxCollider>().enabled = true;
		
		CheckEnhancement(_level, _SuperSkillLevel, _EsotericSkillLevel);
		CheckNextLevel(_level);
		CheckNextSuperSkillLevel(_SuperSkillLevel);
		CheckNextEsotericSkillLevel(_EsotericSkillLevel);
		
		HelpButton.SetActive(true);
		
		// Escape goes back to the return action once help closes, replacing the help-close
		// binding.
		RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
	}
	
	//コルーチンでウインドウ表示用のアニメーションを実行
	private IEnumerator UIWidgetFadein(UIWidget[] UIWidgetList)
	{
		// Alpha goes up in 0.05 steps, with a very short wait per step. In practice that is about
		// one frame per step, roughly 20 frames in total.
		float addAlpha = 0.05f;
		float waitTIme = 0.001f;
		float alpha = 0;
		while(alpha <= 1)
		{
			// Clamps the last step: once the next increase would pass 1, the widgets are set to
			// exactly 1 for a final pass before the loop exits.
			alpha = (1 < (alpha + addAlpha)) ? 1 : alpha;
			foreach(UIWidget widget in UIWidgetList)
			{
				widget.alpha = alpha;
			}

			yield return new WaitForSeconds(waitTIme);
			alpha += addAlpha;
		}
		yield return null;
	}
	
	/// <summary>
	/// プログレスバーを増加させる処理
	/// </summary>
	/// <param name="newValue">New value.</param>
	private void plusCallBack(float newValue)
	{
		// iTween calls this by the name passed as onupdate in UpdateProgressBar. Renaming it means
		// renaming that string too. The same holds for the two skill callbacks.
		slider.value = newValue;
	}
	
	/// <summary>
	/// スーパースキルプログレスバーを増加させる処理
	/// </summary>
	/// <param name="newValue">New value.</param>
	private void plusSuperSkillCallBack(float newValue)
	{
		// Driven by the iTween run started in UpdateSuperSkillProgressBar, with values between 0
		// and the computed fraction.
		slider_super_skill.value = newValue;
	}
	
	/// <summary>
	/// エソテリックスキルプログレスバーを増加させる処理
	/// </summary>
	/// <param name="newValue">New value.</param>
	private void plusEsotericSkillCallBack(float newValue)
	{
		// Driven by the iTween run started in UpdateEsotericSkillProgressBar.
		slider_esoteric_skill.value = newValue;
	}
	
	/// <summary>
	/// 「＋」ボタンのチェック
	/// </summary>
	/// <param name="now_level">Now of level </param>
	public void CheckNextLevel(int now_level)
	{
		// 次Lvを取得
		int next_level = now_level + 1;
		
		// UnitModelを取得
		UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel<UnitSelectedModel>();
		if (unitSelectedModel != null)
		{
			UnitSimpleModel unitModel = unitSelectedModel.unitModel;
			// The unit's level cap is the base max level plus addLevel per limit break. For
			// example, 50 + 10 × 2 = 70, so plus turns off once the target reaches 70.
			int unit_grade = (unitModel.unitStatusMst.defaultMaxLevel + unitModel.unitStatusMst.addLevel * unitModel.limitBreakLevel);
			
			// すでに最大レベルの場合は、ボタンの有効以外の機能を制限
			if (next_level <= unit_grade)
			{
				int exp;
	            int gold;
	            
				// Calcurate exp
				exp = GetExpByRankLevel(unitModel.unitMst.unitLevelRank, next_level);
				
				// Calcurate gold
				gold = GetGoldByExp(unitModel.unitMst.rarity, exp);
				
				// exp here is the cumulative threshold of the next level, not a difference. gold
				// is rarity × that exp, so a zero rarity or a missing level table, which returns
				// 0, also disables plus.
				if(exp > 0 && gold > 0)
				{
					PlusButton.GetComponent<LongPressTrigger>().enabled        = true;
					PlusButton.collider.enabled                            = true;
					PlusButton.GetComponentInChildren<UISprite>().color    = UnityEngine.Color.white;
					return;
				}
			}
		}
		// The disable path is shared by a missing model, the level cap and zero exp or gold.
		// ResetPress ends any long press still in progress.
		PlusButton.GetComponent<LongPressTrigger>().ResetPress();
		PlusButton.GetComponent<LongPressTrigger>().enabled        = false;
		PlusButton.collider.enabled                            = false;
		PlusButton.GetComponentInChildren<UISprite>().color    = DisableColor;
	}
	
	/// <summary>
	/// 「ー」ボタンのチェック
	/// </summary>
	/// <param name="now_level">Now of level </param>
	public void CheckPreviousLevel(int now_level)
	{
		// 前Lvを取得
		int previous_level = now_level - 1;
		
		// ユーザのデータから引いた際、マイナスになる場合は処理しない
		UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel < UnitSelectedModel >();
		// Minus is enabled only while one step down stays at or above the stored level. Example:
		// stored level 5, target 6 gives previous 5, so minus is enabled; target 5 gives previous
		// 4, so it is disabled.
		if (unitSelectedModel != null && previous_level > 0 && previous_level >= unitSelectedModel.unitModel.unitLevel)
		{
			MinusButton.collider.enabled                           = true;
			MinusButton.GetComponentInChildren<UISprite>().color   = UnityEngine.Color.white;
			return;
		}
		
		MinusButton.collider.enabled                           = false;
		MinusButton.GetComponentInChildren<UISprite>().color   = DisableColor;
	}
	
	/// <summary>
	/// 現在のスーパースキルLvでの「＋」ボタンのチェック
	/// </summary>
	/// <param name="now_level">Now of level </param>
	public void CheckNextSuperSkillLevel(int now_level)
	{
		// 次Lvを取得
		int next_level = now_level + 1;
		
		// UnitModelを取得
		UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel < UnitSelectedModel >();
		if (unitSelectedModel != null)
		{
			UnitSimpleModel unitModel = unitSelectedModel.unitModel;
			
			// すでに最大レベルの場合は、ボタンの有効以外の機能を制限
			if (next_level <= unitSelectedModel.unitModel.unitMst.superSkillMst.maxLevel)
			{
				SuperSkillPlusButton.GetComponent<LongPressTrigger>().enabled        = true;
				SuperSkillPlusButton.collider.enabled                            = true;
				SuperSkillPlusButton.GetComponentInChildren<UISprite>().color    = UnityEngine.Color.white;
				return;
			}
		}
		SuperSkillPlusButton.GetComponent<LongPressTrigger>().ResetPress();
		SuperSkillPlusButton.GetComponent<LongPressTrigger>().enabled        = false;
		SuperSkillPlusButton.collider.enabled                            = false;
		SuperSkillPlusButton.GetComponentInChildren<UISprite>().color    = DisableColor;
	}
	
	/// <summary>
	/// 現在のスーパースキルLvでの「ー」ボタンのチェック
	/// </summary>
	/// <param name="now_level">Now of level </param>
	public void CheckPreviousSuperSkillLevel(int now_level)
	{
		// 前Lvを取得
		int previous_level = now_level - 1;
		
		// ユーザのデータから引いた際、マイナスになる場合は処理しない
		UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel < UnitSelectedModel >();
		// Same rule as level minus, applied to the super skill: enabled only while the target is
		// above the stored super skill level.
		if (unitSelectedModel != null && previous_level > 0 && previous_level >= unitSelectedModel.unitModel.unitSuperSkillLevel)
		{
			SuperSkillMinusButton.collider.enabled                           = true;
			SuperSkillMinusButton.GetComponentInChildren<UISprite>().color   = UnityEngine.Color.white;
			return;
		}
		
		SuperSkillMinusButton.collider.enabled                           = false;
		SuperSkillMinusButton.GetComponentInChildren<UISprite>().color   = DisableColor;
	}
	
	/// <summary>
	/// 現在のエソテリックスキルLvでの「＋」ボタンのチェック
	/// </summary>
	/// <param name="now_level">Now of level </param>
	public void CheckNextEsotericSkillLevel(int now_level)
	{		
		// When the esoteric bar was hidden for a unit without that skill, both esoteric step
		// buttons keep whatever state they had.
		if(!EsotericSkillPtBarObj.active)
			return;
		
		// 次Lvを取得
		int next_level = now_level + 1;
		
		// UnitModelを取得
		UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel < UnitSelectedModel >();
		if (unitSelectedModel != null)
		{
			UnitSimpleModel unitModel = unitSelectedModel.unitModel;
			
			// すでに最大レベルの場合は、ボタンの有効以外の機能を制限
			if (next_level <= unitSelectedModel.unitModel.unitMst.esotericSkillMst.maxLevel)
			{
				EsotericSkillPlusButton.GetComponent<LongPressTrigger>().enabled        = true;
				EsotericSkillPlusButton.collider.enabled                            = true;
				EsotericSkillPlusButton.GetComponentInChildren<UISprite>().color    = UnityEngine.Color.white;
				return;
			}
		}
		EsotericSkillPlusButton.GetComponent<LongPressTrigger>().ResetPress();
		EsotericSkillPlusButton.GetComponent<LongPressTrigger>().enabled        = false;
		EsotericSkillPlusButton.collider.enabled                            = false;
		EsotericSkillPlusButton.GetComponentInChildren<UISprite>().color    = DisableColor;
	}
	
	/// <summary>
	/// 現在のエソテリックスキルLvでの「ー」ボタンのチェック
	/// </summary>
	/// <param name="now_level">Now of level </param>
	public void CheckPreviousEsotericSkillLevel(int now_level)
	{
		if(!EsotericSkillPtBarObj.active)
			return;
		
		// 前Lvを取得
		int previous_level = now_level - 1;
		
		// ユーザのデータから引いた際、マイナスになる場合は処理しない
		UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel < UnitSelectedModel >();
		// Enabled only while the esoteric target is above the stored esoteric level.
		if (unitSelectedModel != null && previous_level > 0 && previous_level >= unitSelectedModel.unitModel.unitEsotericSkillLevel)
		{
			EsotericSkillMinusButton.collider.enabled                           = true;
			EsotericSkillMinusButton.GetComponentInChildren<UISprite>().color   = UnityEngine.Color.white;
			return;
		}
		
		EsotericSkillMinusButton.collider.enabled                           = false;
		EsotericSkillMinusButton.GetComponentInChildren<UISprite>().color   = DisableColor;
	}
	
	/// <summary>
	/// 「強化する」ボタンのチェック
	/// </summary>
	/// <param name="target_level">desired level </param>
	/// <param name="target_super_skill_level">desired SuperSkill level </param>
	/// <param name="target_esoteric_skill_level">desired Esoteric Skill level </param>
	public void CheckEnhancement(int target_level, int target_super_skill_level, int target_esoteric_skill_level)
	{
		UserDataModel userData = DataBase.Instance.GetModel < UserDataModel >();
		// Recomputes the whole preview from the three targets. Every plus, minus and help close
		// calls it, so it is the single place that decides costs and whether enhance is enabled.
		UnitSelectedModel unitSelectedModel = DataBase.Instance.GetModel < UnitSelectedModel >();
		
		// 取得できなければ止める
		if(unitSelectedModel == null || userData == null)
		{
			// 強化ボタンを非表示
			EnhanceButton.collider.enabled                         = false;
			EnhanceButton.GetComponentInChildren<UISprite>().color = DisableColor;
			return;
		}
		
		UnitSimpleModel unitModel = unitSelectedModel.unitModel;
		
		// The after-stats come from the growth curve at the target level, then are truncated to
		// int for display and comparison.
		int atk = (int)CaculateAtkGrowthExpression(unitModel, target_level);
		int def = (int)CaculateDefGrowthExpression(unitModel, target_level);
		int hp = (int)CaculateHpGrowthExpression(unitModel, target_level);
		int ss = target_super_skill_level;
		int es = target_esoteric_skill_level;
		int exp = 0;
		int skill_exp = 0;
		int esoteric_exp = 0;
		int slider_tot = 0;
		int money_tot = 0;
		
		// 変更値
		if(target_level != unitModel.unitLevel)
		{
			// Level exp is the cumulative target threshold minus stored exp, and gold is rarity ×
			// exp. Example: threshold 160, stored 130, rarity 3 gives 30 exp and 90 gold.
			exp = GetExpByRankLevel(unitModel.unitMst.unitLevelRank, target_level) - unitModel.unitExp;
			money_tot += GetGoldByExp(unitModel.unitMst.rarity, exp);
		}
		if(target_super_skill_level != unitModel.unitSuperSkillLevel)
		{
			skill_exp = GetExpByRankSuperSkillLevel(unitModel.unitMst.superSkillMst.superSkillRank, target_super_skill_level) - unitModel.unitSuperSkillExp;
			// Super skill gold is rarity × skill exp × 5. For example, rarity 3 and 2 exp give 30.
			money_tot += GetGoldBySuperSkillExp(unitModel.unitMst.rarity, skill_exp);
		}
		if(target_esoteric_skill_level != unitModel.unitEsotericSkillLevel)
		{
			esoteric_exp = GetExpByRankEsotericSkillLevel(unitModel.unitMst.esotericSkillMst.esotericSkillRank, target_esoteric_skill_level) - unitModel.unitEsotericSkillExp;
			// Esoteric gold is rarity × esoteric exp × ESOTERIC_SKILL_POINT_VAL. For example,
			// rarity 3 and 1 exp give 126.
			money_tot += GetGoldByEsotericSkillExp(unitModel.unitMst.rarity, esoteric_exp);
		}
		
		// Point cost weights skill exp by the per-level constants. Example: 30 level exp, 2 super
		// skill exp and 1 esoteric exp give 30 + 2×5 + 1×42 = 82 points.
		slider_tot = exp + skill_exp * SUPER_SKILL_POINT_VAL + esoteric_exp * ESOTERIC_SKILL_POINT_VAL;
		
		// 変更される前のステータスを取得
		int before_level = int.Parse(LabelLv.text.Substring(0, LabelLv.text.IndexOf("/")));
		int before_atk = int.Parse(LabelAtk.text);
		int before_def = int.Parse(LabelDef.text);
		int before_hp = int.Parse(LabelHp.text);
		int before_ss = unitModel.unitSuperSkillLevel;
		int before_es = unitModel.unitEsotericSkillLevel;
		
		int grade = (unitModel.unitStatusMst.defaultMaxLevel + unitModel.unitStatusMst.addLevel * unitModel.limitBreakLevel);
		if(target_level > before_level)
		{
			// The square-bracket hex codes are NGUI colour tags closed by [-]. Example: target 8,
			// stored 5, cap 70 shows 8/70 with a coloured (+3).
			LabelAfterLv.text = String.Format("[FEB00A]{0}[-]/{1} [4ac11a](+{2})[-]", target_level, grade, target_level - before_level);
		}
		else
		{
			LabelAfterLv.text = String.Format("{0}/{1}", target_level, grade);
		}

		// Atk
		if(atk > before_atk)
		{
			// The highlighted form with the gain is used only for a real increase. Equal or lower
			// values show the bare number.
			LabelAfterAtk.text = string.Format("[FEB00A]{0}[-] [4ac11a](+{1})[-]", atk , atk - before_atk );
		}
		else
		{
			LabelAfterAtk.text = atk.ToString();
		}
		
		// Def
		if(def > before_def)
		{
			LabelAfterDef.text = string.Format("[FEB00A]{0}[-] [4ac11a](+{1})[-]", def , def - before_def);
		}
		else
		{
			LabelAfterDef.text = def.ToString();
		}
		
		// Hp
		if(hp > before_hp)
		{
			LabelAfterHp.text = string.Format("[FEB00A]{0}[-] [4ac11a](+{1})[-]", hp , hp - before_hp );
		}
		else
		{
			LabelAfterHp.text = hp.ToString();
		}
		
		// スーパースキル
		if (ss > before_ss)
		{
			LabelSuperSkillLevel.text = string.Format("[EDD9AB]{0}/{1}    [ED82CD]+{2}", ss, unitSelectedModel.unitModel.unitMst.superSkillMst.maxLevel, (ss - before_ss).ToString());
			// The after-text shows the new total bonus followed by the bonus from the added levels
			// alone, both from getSuperSkillText.
			LabelAfterSuperSkill.text =  string.Format("[FEB00A]{0}[-] [4ac11a]({1})[-]", getSuperSkillText(ss), getSuperSkillText(ss - before_ss));
		}
		else
		{
			LabelSuperSkillLevel.text = string.Format("[EDD9AB]{0}/{1}", ss, unitSelectedModel.unitModel.unitMst.superSkillMst.maxLevel);
			LabelAfterSuperSkill.text = getSuperSkillText(ss);
		}
		
		// エソテリックスキル
		if(unitSelectedModel.unitModel.unitMst.esotericSkillMst.maxLevel < 1)
		{
			// 強化後のエソテリックスキル
			LabelAfterEsotericSkill.text = "-";
		}
		else if (es > before_es)
		{
			LabelEsotericSkillLevel.text = string.Format("[EDD9AB]{0}/{1}    [ED82CD]+{2}", es, unitSelectedModel.unitModel.unitMst.esotericSkillMst.maxLevel, (es - before_es).ToString());
			LabelAfterEsotericSkill.text =  string.Format("[FEB00A]{0}[-] [4ac11a]({1})[-]", getEsotericSkillText(es), getEsotericSkillText(es - before_es));
		}
		else
		{
			LabelEsotericSkillLevel.text = string.Format("[EDD9AB]{0}/{1}", es, unitSelectedModel.unitModel.unitMst.esotericSkillMst.maxLevel);
			LabelAfterEsotericSkill.text = getEsotericSkillText(es);
		}
		
		// 消費Pt
		if(slider_tot > userData.unitGrowthPoint)
		{
			// The point cost turns red when it is more than the user's growth points, and orange
			// otherwise. The gold label below follows the same rule against virtualMoney.
			LabelConsumePoint.text = String.Format("[ff0000]{0}[-]", slider_tot);
		}
		else
		{
			LabelConsumePoint.text = String.Format("[feb00a]{0}[-]", slider_tot);
		}
		
		// 消費Gold
		if(money_tot > userData.virtualMoney)
		{
			LabelConsumeGold.text = String.Format("[ff0000]{0}[-]", money_tot);
		}
		else
		{
			LabelConsumeGold.text = String.Format("[feb00a]{0}[-]", money_tot);
		}
		
		// 次のレベルまで、あといくつ？
		UpdateNextPoint(target_level);

		// Enhance is enabled only when both costs are positive and affordable and at least one
		// target is above its stored value. A zero-gold case, such as rarity 0, therefore stays
		// disabled.
		if(slider_tot > 0 && slider_tot <= userData.unitGrowthPoint
			&& money_tot > 0 && money_tot <= userData.virtualMoney)
		{
			// 一定レベル以上でない場合処理なし
			if(target_level > unitModel.unitLevel
				|| target_super_skill_level > unitModel.unitSuperSkillLevel
					|| target_esoteric_skill_level > unitModel.unitEsotericSkillLevel)
			{
				EnhanceButton.collider.enabled                         = true;
				EnhanceButton.GetComponentInChildren<UISprite>().color = UnityEngine.Color.white;
				return;
			}
		}
		
		// 強化ボタンを非表示
		EnhanceButton.collider.enabled                         = false;
		// All failed conditions end here, including a pending change the user cannot afford.
		EnhanceButton.GetComponentInChildren<UISprite>().color = DisableColor;
	}
	
	/// <summary>
	/// 攻撃力の上がり方を算出
	/// </summary>
	private float CaculateAtkGrowthExpression(UnitSimpleModel model, int level)
	{
		int limitBreak = model.limitBreakLevel;
		// Attack, defense and HP share one growth formula with their own min, max and
		// per-limit-break values, and the same factor and curve level.
		return CaculateGrowthExpressionBase(model.unitStatusMst.defaultAttack, model.unitStatusMst.maxAttack, model.unitStatusMst.addAttack,
														model.unitStatusMst.growthFactor, model.unitStatusMst.growthLimitLevel, level, limitBreak);
	}
	
	/// <summary>
	/// DEFの上がり方を算出
	/// </summary>
	private float CaculateDefGrowthExpression(UnitSimpleModel model, int level)
	{
		int limitBreak = model.limitBreakLevel;
		return CaculateGrowthExpressionBase(model.unitStatusMst.defaultDefense, model.unitStatusMst.maxDefense, model.unitStatusMst.addDefense,
														model.unitStatusMst.growthFactor, model.unitStatusMst.growthLimitLevel, level, limitBreak);
	}
	
	/// <summary>
	/// HPの上がり方を算出
	/// </summary>
	private float CaculateHpGrowthExpression(UnitSimpleModel model, int level)
	{
		int limitBreak = model.limitBreakLevel;
		return CaculateGrowthExpressionBase(model.unitStatusMst.defaultHp, model.unitStatusMst.maxHp, model.unitStatusMst.addHp,
														model.unitStatusMst.growthFactor, model.unitStatusMst.growthLimitLevel, level, limitBreak);
	}
	
	/// <summary>
	/// ステータスの上がり方の計算
	/// </summary>
	private float CaculateGrowthExpressionBase(int min_status, int max_status, int add_status, double factor, int limit_level, int current_level, int current_lb_level)
	{
		// Status = (max − min) × ((level − 1)/(limit − 1))^factor + min + add × limitBreak.
		// Example: min 100, max 500, factor 1, limit 51, level 26, add 20, limit break 2 gives 400
		// × 0.5 + 100 + 40 = 340.
		return (max_status - min_status) * Mathf.Pow(((float)current_level - 1) / ((float)limit_level - 1), (float)factor) + (float)min_status + add_status * current_lb_level;
	}
	
	/// <summary>
	/// レベルに応じてのExpを返す
	/// </summary>
	private int GetExpByRankLevel(int rank, int level)
	{
		// Get MasterModel
		LevelMstListModel _model = DataBase.Instance.GetModel<LevelMstListModel>();
		
		if (_model != null)
		{
			// Returns 0 when the level master list is not loaded. Costs then become 0 or negative,
			// and CheckNextLevel disables plus.
			return _model.GetExpByRankLevel(rank, level);
		}
		
		return 0;
	}
	
	/// <summary>
	/// スーパースキルレベルに応じてのExpを返す
	/// </summary>
	private int GetExpByRankSuperSkillLevel(int rank, int level)
	{
		// Get MasterModel
		SuperSkillLevelMstListModel _model = DataBase.Instance.GetModel<SuperSkillLevelMstListModel>();
		
		if (_model != null)
		{
			// Same lookup for super skill levels, with the same 0 fallback when its master list is
			// missing.
			return _model.GetExpByRankSuperSkillLevel(rank, level);
		}
		
		return 0;
	}
		
	/// <summary>
	/// エソテリックスキルレベルに応じてのExpを返す
	/// </summary>
	private int GetExpByRankEsotericSkillLevel(int rank, int level)
	{
		// Get MasterModel
		EsotericSkillLevelMstListModel _model = DataBase.Instance.GetModel<EsotericSkillLevelMstListModel>();
		
		if (_model != null)
		{
			// Same lookup for esoteric skill levels, with the same 0 fallback.
			return _model.GetExpByRankEsotericSkillLevel(rank, level);
		}
		
		return 0;
	}
	
	/// <summary>
	/// レアリティとPtから必要な金額を算出
	/// </summary>
	private int GetGoldByExp(int rarity, int exp)
	{
		// Level gold is rarity × exp. For example, rarity 4 and 25 exp give 100.
		return rarity * exp;
	}
	
	/// <summary>
	/// レアリティとスーパースキルPtから必要な金額を算出
	/// </summary>
	private int GetGoldBySuperSkillExp(int rarity, int exp)
	{
		// Super skill gold is rarity × exp × 5. For example, rarity 4 and 3 exp give 60.
		return rarity * exp * 5;
	}
	
	/// <summary>
	/// レアリティとエソテリックスキルPtから必要な金額を算出
	/// </summary>
	private int GetGoldByEsotericSkillExp(int rarity, int exp)
	{
		// Esoteric gold is rarity × exp × 42 through the constant. For example, rarity 2 and 1 exp
		// give 84.
		return rarity * exp * ESOTERIC_SKILL_POINT_VAL;
	}
	
	/// <summary>
	/// 進化ボタンが押せるかどうか
	/// </summary>
	public bool CheckEvolution(UnitSimpleModel model)
	{
		// 進化後のモンスターが指定されているか
		if (model.unitMst.evolutionUnitId == 0)
		{
			// A unit can evolve only if its master data names an evolution target (non-zero id)
			// and it is not marked as a major character.
			return false;
		}
		
		// メインキャラクターは不可
		if (model.unitMst.majorCharacter == (int)Consts.MAJOR_CHARACTER.YES)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// ユニットのサムネイルを生成
	/// </summary>
	public GameObject CreateThumbnail(UnitSimpleModel unitModel)
	{
		// 既存のものを削除する
		foreach (Transform child in this.UnitTrans)
		{
			// Unity's Destroy takes effect at the end of the frame, so the old thumbnail is still
			// under UnitTrans alongside the new one until then.
			Destroy(child.gameObject);
		}
		
		// 新しいオブジェクトを追加する
		GameObject unit = GameObjectUtility.AddChild(this.UnitTrans.gameObject, UnitBase);
		GameObjectUtility.Reset(unit);
		// The thumbnail's collider is turned off so taps on it do nothing on this page.
		unit.collider.enabled = false;
		UnitBaseController controller = unit.GetComponent<UnitBaseController>();
		controller.UnitModel = unitModel;
		controller.isInSale = false;
		controller.Init();
		
		foreach (Transform child in PopupContents.transform)
		{
			Destroy(child.gameObject);
		}
		// A second copy of the same unit is built inside PopupContents for the story popup,
		// replacing any earlier one in the same way.
		GameObject popup_unit = GameObjectUtility.AddChild(PopupContents.gameObject, UnitBase);
		GameObjectUtility.Reset(popup_unit);
		popup_unit.collider.enabled = false;
		UnitBaseController popupController = popup_unit.GetComponent<UnitBaseController>();
		popupController.UnitModel = unitModel;
		popupController.isInSale = false;
		popupController.Init();
		
		// Only the main thumbnail is returned. Callers store it in UnitSelectedModel.unit.
		return unit;
	}
	
	/// <summary>
	/// 強化情報取得APIレスポンスを受け取った際の処理
	/// </summary>
	/// <param name='res'>
	/// Res.
	/// </param>
	private void OnReceiveUnitPowerUpInfo(UnitPowerUpRes res)
	{
		// On success: show the enhance effect, update money and points, rebuild the thumbnail and
		// replace the selection model. On failure: log the error and restore input. Both paths end
		// in Init.
		if(res.header.IsSuccess())
		{
			FlurryManager.Instance.LogEvent("Enhance Unit");
			// 取得した情報をModelにセット
			DataBase.Instance.SetModel<UnitPowerUpDetailModel>(res.powerUp);
			
			// French uses a separate effect object. The delayed callback repeats the same locale
			// test to hide whichever object it showed.
			if(Localization.getLanguageCode() == "fr")
			{
				EnhanceEffectFR.SetActive(true);
			}
			else
			{
				EnhanceEffect.SetActive(true);
			}
			
			// After 3.5 s the effect is hidden. Input stays blocked until then, and beyond it when
			// a story event opens the popup.
			CoroutineUtility.Instance.WaitAndExecute(3.5f, () =>
			{
				if(Localization.getLanguageCode() == "fr")
				{
					EnhanceEffectFR.SetActive(false);
				}
				else
				{
					EnhanceEffect.SetActive(false);
				}
				
				// イベントが発生していればストーリーポップアップを表示
				if(res.powerUp.eventOccurred)
				{
					// ShowStoryPopup narrows input to the popup layer. The masks are restored only
					// when that popup is closed.
					ShowStoryPopup();
				}
				else
				{
					// FootermenuのLayerを元に戻す
					NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
					FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
					FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
				}
			});
			
			UserDataModel model = DataBase.Instance.GetModel<UserDataModel>();
			UserDataModel user = res.powerUp.user;
			
			// Update user model
			if(model != null && user != null)
			{
				// Only gold and growth points are copied into the local user model. Init then
				// shows these new balances.
				model.virtualMoney = user.virtualMoney;
				model.unitGrowthPoint = user.unitGrowthPoint;
			}
			
			// ユニットキャラクター
			GameObject unitObj = CreateThumbnail(res.powerUp.unitData);
			
			UnitSelectedModel newUnitSelectedModel = ScriptableObject.CreateInstance<UnitSelectedModel>();
			newUnitSelectedModel.unit = unitObj;
			newUnitSelectedModel.unitModel = res.powerUp.unitData;
			
			UnitSelectedModel oldSelectedModel = DataBase.Instance.GetModel<UnitSelectedModel>();
			// The response unit replaces the stored one, so the four materia references are copied
			// over from the old model. This must happen before SetModel replaces it.
			newUnitSelectedModel.unitModel.materiaMst = oldSelectedModel.unitModel.materiaMst;
			newUnitSelectedModel.unitModel.materiaMst2 = oldSelectedModel.unitModel.materiaMst2;
			newUnitSelectedModel.unitModel.materiaMst3 = oldSelectedModel.unitModel.materiaMst3;
			newUnitSelectedModel.unitModel.materiaMst4 = oldSelectedModel.unitModel.materiaMst4;
			DataBase.Instance.SetModel<UnitSelectedModel>(newUnitSelectedModel);
			
			if(DataBase.Instance.GetModel<UnitListModel>() != null)
			{
				DataBase.Instance.GetModel<UnitListModel>().needGetApi = true;
			}
			
			// ユニット一覧の割り当て情報をリセットする
			DataBase.Instance.SetModel<PartyModel[]>(null);	
		}
		else
		{
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
			// FootermenuのLayerを元に戻す
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
			FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		}
		
		// Runs after both success and failure. On success it reads the new selection model, so the
		// targets, labels and buttons restart from the unit's upgraded values.
		Init();
	}
	
	/// <summary>
	/// ストーリーポップアップを表示
	/// </summary>
	private void ShowStoryPopup()
	{
		if(NGUICamera != null)
		{
			// Input is blocked while the popup is filled in, then opened to the 2D popup layer
			// only once the popup is active.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		
		UnitSelectedModel model = DataBase.Instance.GetModel<UnitSelectedModel>();
		if(model == null || model.unitModel == null || model.unitModel.unitMst == null)
		{
			return;
		}
		
		UnitPowerUpDetailModel upModel = DataBase.Instance.GetModel<UnitPowerUpDetailModel>();
		// The story data comes from the power-up detail that OnReceiveUnitPowerUpInfo stored just
		// before this popup is shown.
		UnitStoryMstModel storyModel = upModel.unitStoryMst;
		
		PopupStoryLabel.text = storyModel.title;
		PopupMapLabel.text = storyModel.worldName;
		PopupAreaLabel.text = storyModel.areaName;
		StoryPopup.SetActive(true);
		
		if(NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		}
		
		// The footer stays blocked on the default layer while the popup is open. Escape now closes
		// the popup instead of leaving the page.
		FooterMenuUtility.RefreshFieldSummary();
        FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE, false);
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
		
		// 戻るボタンのレジストに変更(End)
		RegistNativeButton(StoryPopup, NativeButtonUtility.buttonType.Escape, OnStoryPopupCloseButtonClicked);
	}
	
	/// <summary>
	/// Hides the popup and gives input back: the NGUI camera goes to the default layer, the footer
	/// menu to its own layer, and escape goes back to the return action.
	/// </summary>
	public void OnStoryPopupCloseButtonClicked()
	{
		if(NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		
		StoryPopup.SetActive(false);
		
		if(NGUICamera != null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		
		FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, false);
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
		
		// 戻るボタンのレジストに変更(End)
		RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
	}
	
	/// <summary>
	/// Does nothing outside the tutorial. After the first tutorial enhancement, it marks
	/// hasEnhanced, records the tutorial status, sets the step id and shows the overlay again after
	/// a second. On the next completion, it stops the plus button and switches to area_page 3.5 s
	/// after the status call finishes.
	/// </summary>
	private void OnPowerUpFinish()
	{
		if(TutorialManager.IsFirstEnhancement() || hasEnhanced)
		{
			if(!hasEnhanced)
			{
				hasEnhanced = true;
				
				PageLoader.Instance.SetPageActive("tutorial_overlay_page", false);
				TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstEnhancementEnd,
					(APIRequestBase api) => {
						Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () => {
							TutorialManager.ppt_id = 230;
							CoroutineUtility.Instance.WaitAndExecute(1.0f, () => {
								PageLoader.Instance.SetPageActive("tutorial_overlay_page", true);
							});
				}, PageSwitchManager.Effect.None);
			});
			}
			else
			{
				PageLoader.Instance.SetPageActive("tutorial_overlay_page", false);
				
				// The tutorial is ending, so the plus long press is stopped and both plus and
				// enhance lose their handlers before the status request goes out.
				PlusButton.GetComponent<LongPressTrigger>().ResetPress();
				PlusButton.GetComponent<LongPressTrigger>().enabled = false;
				
				UnregistUIButton(PlusButton);
				UnregistUIButton(EnhanceButton);
				
				TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstEnhancementEnd,
					(APIRequestBase api) => {
						Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () => {
							CoroutineUtility.Instance.WaitAndExecute(3.5f, () =>
							{
								// The 3.5 s wait matches the enhance effect's display time in
								// OnReceiveUnitPowerUpInfo before the area page loads cleanly.
								PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask(1, 1, false));
							});
						}, PageSwitchManager.Effect.None);
					});
			}
		}
	}
	
	/// <summary>
	/// ユニットに関連して表示されているものの深度をまとめて変更する
	/// </summary>
	/// <param name="addDepth">add depth.</param>
	public void ChangeUnitObjectDepth(int addDepth)
	{
		// Moves every NGUI widget under UnitTrans by the given amount. OnHelpButtonClicked passes
		// +100 and OnHelpCloseButtonClicked passes -100.
		UIWidget[] widgets = UnitTrans.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget widget in widgets)
		{
			widget.depth += addDepth;
		}
	}
	
	/// <summary>
	/// Each long-press event performs one normal step through the click handler, including its
	/// collider check. After 0.125 s, DisconnectLongPress is called on the same button's trigger.
	/// </summary>
	public void OnLongPressWithSenderForPlusButton(GameObject sender)
	{
		OnPlusButtonClicked();
		
		StartCoroutine(ReEnablePlusButtonLongPress());
	}
	
	public void OnLongPressWithSenderForSuperSkillPlusButton(GameObject sender)
	{
		OnSuperSkillPlusButtonClicked();
		
		StartCoroutine(ReEnableSuperSkillPlusButtonLongPress());
	}
	
	public void OnLongPressWithSenderForEsotericSkillPlusButton(GameObject sender)
	{
		OnEsotericSkillPlusButtonClicked();
		
		StartCoroutine(ReEnableEsotericSkillPlusButtonLongPress());
	}
	
	public void OnLongPressWithSenderForMinusButton(GameObject sender)
	{
		OnMinusButtonClicked();
		
		StartCoroutine(ReEnableMinusButtonLongPress());
	}
	
	public void OnLongPressWithSenderForSuperSkillMinusButton(GameObject sender)
	{
		OnSuperSkillMinusButtonClicked();
		
		StartCoroutine(ReEnableSuperSkillMinusButtonLongPress());
	}
	
	public void OnLongPressWithSenderForEsotericSkillMinusButton(GameObject sender)
	{
		OnEsotericSkillMinusButtonClicked();
		
		StartCoroutine(ReEnableEsotericSkillMinusButtonLongPress());
	}
	
	/// <summary>
	/// The plus and minus long-press handlers each start a coroutine like this one for their own
	/// button. Each coroutine waits 0.125 s and then calls DisconnectLongPress on that button.
	/// </summary>
	private IEnumerator ReEnablePlusButtonLongPress()
	{
		yield return new WaitForSeconds(0.125f);
		
		PlusButton.GetComponent<LongPressTrigger>().DisconnectLongPress();
	}
	
	private IEnumerator ReEnableSuperSkillPlusButtonLongPress()
	{
		yield return new WaitForSeconds(0.125f);
		
		SuperSkillPlusButton.GetComponent<LongPressTrigger>().DisconnectLongPress();
	}
	
	private IEnumerator ReEnableEsotericSkillPlusButtonLongPress()
	{
		yield return new WaitForSeconds(0.125f);
		
		EsotericSkillPlusButton.GetComponent<LongPressTrigger>().DisconnectLongPress();
	}
	
	private IEnumerator ReEnableMinusButtonLongPress()
	{
		yield return new WaitForSeconds(0.125f);
		
		MinusButton.GetComponent<LongPressTrigger>().DisconnectLongPress();
	}
	
	private IEnumerator ReEnableSuperSkillMinusButtonLongPress()
	{
		yield return new WaitForSeconds(0.125f);
		
		SuperSkillMinusButton.GetComponent<LongPressTrigger>().DisconnectLongPress();
	}
	
	private IEnumerator ReEnableEsotericSkillMinusButtonLongPress()
	{
		yield return new WaitForSeconds(0.125f);
		
		EsotericSkillMinusButton.GetComponent<LongPressTrigger>().DisconnectLongPress();
	}
	
	private string getSuperSkillText(int level)
	{
		// The displayed bonus is level × skillLevelDamageFactor × 100 with a percent sign. For
		// example, a factor of 0.05 at level 3 shows "+15%".
		AISetting aiSetting = new AISetting();
		
		return "+" + (level * aiSetting.skillLevelDamageFactor * 100.0f).ToString() + "%";
	}
	
	private string getEsotericSkillText(int level)
	{
		AISetting aiSetting = new AISetting();
		
		// The esoteric text uses the same AISetting factor and formula as the super skill text, so
		// equal levels show equal percentages.
		return "+" + (level * aiSetting.skillLevelDamageFactor * 100.0f).ToString() + "%";
	}
	
	private Color GetProgressColor(int differenceLevel)
	{
		// Gaps from 0 to 8 map to their own colour. Larger gaps, and any negative value, fall to
		// the default AddLevel09.
		switch(differenceLevel)
		{
			case 0:
				return ProgressColor.AddLevel00;
			case 1:
				return ProgressColor.AddLevel01;
			case 2:
				return ProgressColor.AddLevel02;
			case 3:
				return ProgressColor.AddLevel03;
			case 4:
				return ProgressColor.AddLevel04;
			case 5:
				return ProgressColor.AddLevel05;
			case 6:
				return ProgressColor.AddLevel06;
			case 7:
				return ProgressColor.AddLevel07;
			case 8:
				return ProgressColor.AddLevel08;
			default:
				return ProgressColor.AddLevel09;
		}
	}
}
