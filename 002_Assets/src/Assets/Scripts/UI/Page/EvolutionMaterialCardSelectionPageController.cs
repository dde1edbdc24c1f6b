/*
 * Shows a preview of one unit's evolution and lets the player confirm it. When the page is enabled
 * it reads the evolution detail model from the shared DataBase and places a thumbnail and a
 * character model under UnitTrans. It fills the before and after stat labels, marking any gains.
 * setEvolutionMaterial then checks materials, level, gold, the target unit and a chapter lock, and
 * enables or disables the evolve button from the result. Pressing evolve replaces the
 * selected-unit model and sends the evolution request; the response handler stores the returned
 * models, and on finish the page moves to the effect page and subtracts the stored requiredGold
 * from the user model. The condition flags, dotUnit and requiredGold are fields shared across
 * these steps.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// PG_進化素材武将選択ページコントローラクラス
/// </summary>
public class EvolutionMaterialCardSelectionPageController : UIControllerBase
{
    /// <summary>素材武将上限数</summary>
    private const int MaterialMax = 4;
    /// <summary>
    /// boxcolliderを無効にした時のカラー
    /// </summary>
    public Color DisableColor;
    /// <summary>
    /// 「進化」ボタン
    /// </summary>
    public GameObject EvolutionButton;
    /// <summary>
    /// 「売却」ボタン
    /// </summary>
    public GameObject SaleButton;
    /// <summary>
    /// 「ベース武将入替」ボタン
    /// </summary>
    public GameObject BaseChangeButton;
    /// <summary>
    /// 「ヘルプ」ボタン
    /// </summary>
    public GameObject HelpButton;
    /// <summary>
    /// 「ヘルプ」ウィンドウ
    /// </summary>
    public GameObject HelpWindow;
    /// <summary>
    /// 「ヘルプ」ウィンドウのcloseボタン
    /// </summary>
    public GameObject HelpCloseButton;
    /// <summary>
    /// 「合成」ボタン
    /// </summary>
    public GameObject CompositionButton;
    /// <summary>
    /// 「戻る」ボタン
    /// </summary>
    public GameObject ReturnButton;
    /// <summary>
    /// 武将表示用オブジェクト
    /// </summary>
    public Transform UnitTrans;
    /// <summary>
    /// 「武将スクリプト」プレハブ
    /// </summary>
    public GameObject UnitBase;
    /// <summary>
    /// 「次のレベル」までの経験値 ラベル
    /// </summary>
    public UILabel NeedLv;
    /// <summary>
    /// 「Lv」値
    /// </summary>
    public UILabel LabelLv;
    /// <summary>
    /// 「HP」値
    /// </summary>
    public UILabel LabelHp;
    /// <summary>
    /// 「攻撃力/スキル威力」ラベル
    /// </summary>
    public UILabel LabelAtkName;
    /// <summary>
    /// 「攻撃力/スキル威力」値
    /// </summary>
    public UILabel LabelAtk;
    /// <summary>
    /// 「防御力」値
    /// </summary>
    public UILabel LabelDef;
    /// <summary>
    /// 「COST」値
    /// </summary>
    public UILabel LabelCost;
    /// <summary>
    /// 「ゴールド」値
    /// </summary>
    public UILabel LabelGold;
    /// <summary>
    /// 「LVアフター」値
    /// </summary>
    public UILabel LabelAfterLv;
    /// <summary>
    /// 「HPアフター」値
    /// </summary>
    public UILabel LabelAfterHp;
    /// <summary>
    /// 「攻撃力」値
    /// </summary>
    public UILabel LabelAfterAtk;
    /// <summary>
    /// 「防御力」値
    /// </summary>
    public UILabel LabelAfterDef;
    /// <summary>
    /// 「COSTアフター」値
    /// </summary>
    public UILabel LabelAfterCost;
    /// <summary>
    /// 「消費ゴールド」値
    /// </summary>
    public UILabel LabelConsumeGold;
    /// <summary>
    /// 「合成素材」ラベル配列
    /// </summary>
    public UILabel[] LabelMaterial;
    /// <summary>
    /// 「合成素材」ラベル配列
    /// </summary>
    public UILabel[] LabelMaterialCount;
    /// <summary>
    /// 「必要素材」のスプライト
    /// </summary>
    public UISprite[] SpriteMaterial;
    /// <summary>
    /// 「進化条件」スプライト
    /// </summary>
    public EvolutionCondition EvolutionConditions;

    /// <summary>
    /// Serializable so the six indicator objects can be assigned in the Unity inspector; each
    /// condition has an OK and a NO object, OnEnable activates one of each pair, and it hides all
    /// six when the before and after unit ids match.
    /// </summary>
    [System.Serializable]
    public class EvolutionCondition
    {
        /// <summary>
        /// Driven by isBaseOK, which setEvolutionMaterial clears when any displayed material is
        /// held in a smaller count than required.
        /// </summary>
        public GameObject BaseOK;
        public GameObject BaseNO;
        /// <summary>
        /// Driven by isLvOK, which OnEnable sets from the unit's level against its evolutionable
        /// level.
        /// </summary>
        public GameObject LvOK;
        public GameObject LvNO;
        /// <summary>
        /// Driven by isGoldOK, which setEvolutionMaterial clears when the user's money is below the
        /// summed material gold.
        /// </summary>
        public GameObject GoldOK;
        public GameObject GoldNO;
    }

    /// <summary>
    /// 「スキルの残数Sprite」Gameobject 1
    /// </summary>
    public GameObject Skill1;
    /// <summary>
    /// 「スキルの残数Sprite」Gameobject 2
    /// </summary>
    public GameObject Skill2;
    /// <summary>
    /// 「スキルの残数Sprite」Gameobject 3
    /// </summary>
    public GameObject Skill3;
    /// <summary>
    /// 「スキルの残数Sprite」Gameobject 4
    /// </summary>
    public GameObject Skill4;
    /// <summary>
    /// 「スキルの残数Sprite」Gameobject 5
    /// </summary>
    public GameObject Skill5;
    /// <summary>
    /// 「スキルの残数Sprite」Gameobject 6
    /// </summary>
    public GameObject Skill6;
    /// <summary>
    /// 「スキルの残数Sprite」Gameobject 1
    /// </summary>
    public GameObject SkillAfter1;
    /// <summary>
    /// 「スキルの残数Sprite」Gameobject 2
    /// </summary>
    public GameObject SkillAfter2;
    /// <summary>
    /// 「スキルの残数Sprite」Gameobject 3
    /// </summary>
    public GameObject SkillAfter3;
    /// <summary>
    /// 「スキルの残数Sprite」Gameobject 4
    /// </summary>
    public GameObject SkillAfter4;
    /// <summary>
    /// 「スキルの残数Sprite」Gameobject 5
    /// </summary>
    public GameObject SkillAfter5;
    /// <summary>
    /// 「スキルの残数Sprite」Gameobject 6
    /// </summary>
    public GameObject SkillAfter6;
    /// <summary>
    /// 「NGUIカメラ」オブジェクト
    /// </summary>
    public GameObject NGUICamera;

    /// <summary>
    /// 進化条件を満たしていれば true
    /// </summary>
    private bool isLvOK = true;
    /// <summary>
    /// Set back to true at the start of every setEvolutionMaterial call, then cleared there on the
    /// first material shortage.
    /// </summary>
    private bool isBaseOK = true;
    /// <summary>
    /// Cleared in setEvolutionMaterial when money is short; the indicator blocks in OnEnable read
    /// it after that call.
    /// </summary>
    private bool isGoldOK = true;

    /// <summary>
    /// Arrow and SkillBg are hidden together with the after-evolution columns when the before and
    /// after unit ids match.
    /// </summary>
    public GameObject Arrow;
    public GameObject SkillBg;
    /// <summary>
    /// Character model instantiated from an asset bundle in OnEnable; it is handed on to the
    /// selected-unit models built before and after evolution, and CreateThumbnail destroys it on
    /// the next OnEnable because it sits under UnitTrans.
    /// </summary>
    private GameObject dotUnit;
    /// <summary>
    /// Total material gold from the last setEvolutionMaterial call; OnEvolutionFinish subtracts it
    /// from the locally held user money.
    /// </summary>
    private int requiredGold;

    /// <summary>
    /// 起動時の処理
    /// </summary>
    private void Awake()
    {
        // During the first-evolution tutorial only the evolve button gets a click handler; the
        // other buttons get no registration, and the return button is also greyed out with its
        // collider turned off.
        if (TutorialManager.IsFirstEvolution())
        {
            if (EvolutionButton != null)
            {
                RegistUIButton(EvolutionButton, "OnEvolutionButtonClicked", UIButtonMessage.Trigger.OnClick);
            }

            //戻るボタンが押せるとまずいがソートボタンだけは押したい、のでボックスコライダーを無効にしてスプライトだけ色分けを行う
            if (ReturnButton != null)
            {
                ReturnButton.GetComponent<BoxCollider>().enabled = false;
                ReturnButton.GetComponentInChildren<UISprite>().color = Color.gray;
                ReturnButton.GetComponentInChildren<UIGradientLabel>().color = Color.gray;
            }
        }
        else
        {
            if (ReturnButton != null)
            {
                // Outside the tutorial each button is registered only if it was assigned in the
                // inspector, so unassigned (null) references are skipped without error.
                RegistUIButton(ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if (EvolutionButton != null)
            {
                RegistUIButton(EvolutionButton, "OnEvolutionButtonClicked", UIButtonMessage.Trigger.OnClick);
            }

            if (BaseChangeButton != null)
            {
                RegistUIButton(BaseChangeButton, "OnBaseChangeButtonClicked", UIButtonMessage.Trigger.OnClick);
            }

            if (HelpButton != null)
            {
                RegistUIButton(HelpButton, "OnHelpButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
            if (HelpCloseButton != null)
            {
                RegistUIButton(HelpCloseButton, "OnHelpCloseButtonClicked", UIButtonMessage.Trigger.OnClick);
            }

            if (SaleButton != null)
            {
                RegistUIButton(SaleButton, "OnSaleButtonClicked", UIButtonMessage.Trigger.OnClick);
            }

            if (CompositionButton != null)
            {
                RegistUIButton(CompositionButton, "OnCompositionButtonClicked", UIButtonMessage.Trigger.OnClick);
            }
        }
    }

    /// <summary>
    /// ページ開き時コールバック
    /// </summary>
    private void OnEnable()
    {
        // アトラスの読み替え
        SetAtlasTexture(false);
        //ラベルの整形処理
        SetLabelText(false);
        
        // The native Escape/back button is mapped to the return action only outside the tutorial,
        // matching the handlers registered in Awake.
        if (!TutorialManager.IsFirstEvolution())
        {
            RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
        }
        // All six indicators are hidden first because OnEnable can run more than once (re-enable,
        // or after a failed evolution request), and earlier SetActive(true) calls would otherwise
        // stay visible next to the new ones.
        setRequireLabelSpriteOff();
        if ( TutorialManager.IsFirstEvolution() )//初進化だったら
        {
            // The tutorial overlay page is loaded additively, so it opens on top of this page
            // without replacing it.
            Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, null, null);
        }

        UnitEvolutionDetailModel unitDetail = Singleton<DataBase>.Instance.GetModel<UnitEvolutionDetailModel>();
        // Without a detail model nothing below runs, so the labels and the unit display keep
        // whatever they showed before.
        if (unitDetail == null)
        {
            return;
        }
        // In this tutorial state the page is not filled; after a one-second delay it sends the
        // FirstEvolutionStart status to the server and, when the connection completes, loads this
        // page again additively with a tutorial conversation pretask.
        if (TutorialManager.IsFirstNormalSummon())
        {
            Singleton<CoroutineUtility>.Instance.WaitAndExecute(1f, () =>
            {
                TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstEvolutionStart,
                      (api) =>
                      {
                          Singleton<BasicConnectionUtility>.Instance.StartConnection(api,
                              () => { Singleton<PageSwitchManager>.Instance.SwitchPage("evolution_material_card_selection_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.FirstEvolutionStart, false), null); },
                              PageSwitchManager.Effect.None);
                      }
                      );
            });

            return;
        }

        UserDataModel userdata = unitDetail.user;
        UnitSimpleModel beforeUnit = unitDetail.unitData;
        UnitSimpleModel afterUnit = unitDetail.unitDataAfterEvolution;
        // The thumbnail must be created before dotUnit is parented, because CreateThumbnail
        // destroys every child of UnitTrans and would otherwise remove the new character model as
        // well.
        GameObject tile = CreateThumbnail(beforeUnit);
        // The model is loaded from the "lightcharacter" bundle by the unit's asset name; its main
        // asset is instantiated, placed under UnitTrans and passed to GameObjectUtility.Reset.
        AssetbundleModel model = AssetbundleListModel.GetAssetbundleModel("lightcharacter", beforeUnit.unitMst.assetName, false);
        dotUnit = Instantiate(model.Assetbundle.mainAsset) as GameObject;
        dotUnit.transform.parent = UnitTrans;
        GameObjectUtility.Reset(dotUnit);

        LabelHp.text = beforeUnit.hp.ToString();
        LabelAtk.text = beforeUnit.attack.ToString();
        // Units whose battleType is 4 show a different localized caption for the attack value; all
        // other types use the standard attack caption.
        LabelAtkName.text = beforeUnit.unitMst.battleType == 4 ? Daldatra.Localization.getText("text_refill_level") : Daldatra.Localization.getText("text_13_199");
        LabelDef.text = beforeUnit.defense.ToString();
        LabelCost.text = beforeUnit.unitMst.deckCost.ToString();
        // The max level is the base cap plus a per-limit-break increase; for example, 50 + 5 × 2
        // limit breaks = 60.
        int maxLevel = beforeUnit.unitStatusMst.defaultMaxLevel + beforeUnit.unitStatusMst.addLevel * beforeUnit.limitBreakLevel;
        // If the unit is below the level needed to evolve, the current level is shown in red and
        // the required level is filled in; for example, level 40 with an evolutionable level of 50
        // gives a red 40 followed by "/60", and isLvOK becomes false.
        if (beforeUnit.unitMst.evolutionableLevel > beforeUnit.unitLevel)
        {
            LabelLv.text = string.Format("[ff0000]{0}[-]/{1}", beforeUnit.unitLevel, maxLevel);
            NeedLv.text = string.Format(Daldatra.Localization.getText("text_required_level"), beforeUnit.unitMst.evolutionableLevel);
            isLvOK = false;
        }
        else
        {
            LabelLv.text = beforeUnit.unitLevel + "/" + maxLevel;
            NeedLv.text = string.Empty;
            isLvOK = true;
        }
        int afterMaxLevel = afterUnit.unitStatusMst.defaultMaxLevel + afterUnit.unitStatusMst.addLevel * afterUnit.limitBreakLevel;
        // Only a higher cap is highlighted; for example, an after cap of 70 against a current cap
        // of 60 shows 70 in the highlight color and "(+10)" in green markup, while an equal or
        // lower cap is shown plainly.
        if (afterMaxLevel > maxLevel)
        {
            int diff = afterMaxLevel - maxLevel;
            LabelAfterLv.text = string.Format("{0}/[FEB00A]{1}[-] "     // afterLevel
                                            + "[4ac11a](+{2})[-]"       // increaseLevel
                                            , afterUnit.unitLevel, afterMaxLevel, diff);

        }
        else
        {
            LabelAfterLv.text = string.Format("{0}/{1}", afterUnit.unitLevel, afterMaxLevel);
        }
        
        // HP, cost, attack and defense all follow the same rule: a strict increase shows the new
        // value highlighted plus the gain, and an equal or lower value shows the plain number with
        // no difference.
        if (afterUnit.hp > beforeUnit.hp)
        {
            int diff = afterUnit.hp - beforeUnit.hp;
            LabelAfterHp.text = string.Format("[FEB00A]{0}[-] [4ac11a](+{1})[-]", afterUnit.hp, diff);
        }
        else
        {
            LabelAfterHp.text = afterUnit.hp.ToString();
        }

        if (afterUnit.unitMst.deckCost > beforeUnit.unitMst.deckCost)
        {
            int diff = afterUnit.unitMst.deckCost - beforeUnit.unitMst.deckCost;
            LabelAfterCost.text = string.Format("[FEB00A]{0}[-] [4ac11a](+{1})[-]", afterUnit.unitMst.deckCost, diff);
        }
        else
        {
            LabelAfterCost.text = afterUnit.unitMst.deckCost.ToString();
        }

        if (afterUnit.attack > beforeUnit.attack)
        {
            int diff = afterUnit.attack - beforeUnit.attack;
            LabelAfterAtk.text = string.Format("[FEB00A]{0}[-] [4ac11a](+{1})[-]", afterUnit.attack, diff);
        }
        else
        {
            LabelAfterAtk.text = afterUnit.attack.ToString();
        }

        if (afterUnit.defense > beforeUnit.defense)
        {
            int diff = afterUnit.defense - beforeUnit.defense;
            LabelAfterDef.text = string.Format("[FEB00A]{0}[-] [4ac11a](+{1})[-]", afterUnit.defense, diff);
        }
        else
        {
            LabelAfterDef.text = afterUnit.defense.ToString();
        }

        // The gold label is first written without color and the consume label is set to "0";
        // setEvolutionMaterial then overwrites the consume value and turns the gold red if money
        // is short.
        LabelGold.text = userdata.virtualMoney.ToString();
        LabelConsumeGold.text = "0";
        // This call must run before the indicator blocks below, because it sets isBaseOK and
        // isGoldOK, which those blocks read.
        setEvolutionMaterial(unitDetail, userdata);
        // The current gauges are drawn without a difference, so none of their pips get the after
        // sprite.
        setSkillCount(Skill1, beforeUnit.unitMst.poisonResistance);
        setSkillCount(Skill2, beforeUnit.unitMst.paralysisResistance);
        setSkillCount(Skill3, beforeUnit.unitMst.petrifactionResistance);
        setSkillCount(Skill4, beforeUnit.unitMst.silenceResistance);
        setSkillCount(Skill5, beforeUnit.unitMst.darknessResistance);
        setSkillCount(Skill6, beforeUnit.unitMst.curseResistance);
        // Each after gauge gets after minus before as its difference; for example, a resistance
        // that goes from 3 to 5 gives a difference of 2, which marks only the topmost pip.
        setSkillCount(SkillAfter1, afterUnit.unitMst.poisonResistance, afterUnit.unitMst.poisonResistance - beforeUnit.unitMst.poisonResistance);
        setSkillCount(SkillAfter2, afterUnit.unitMst.paralysisResistance, afterUnit.unitMst.paralysisResistance - beforeUnit.unitMst.paralysisResistance);
        setSkillCount(SkillAfter3, afterUnit.unitMst.petrifactionResistance, afterUnit.unitMst.petrifactionResistance - beforeUnit.unitMst.petrifactionResistance);
        setSkillCount(SkillAfter4, afterUnit.unitMst.silenceResistance, afterUnit.unitMst.silenceResistance - beforeUnit.unitMst.silenceResistance);
        setSkillCount(SkillAfter5, afterUnit.unitMst.darknessResistance, afterUnit.unitMst.darknessResistance - beforeUnit.unitMst.darknessResistance);
        setSkillCount(SkillAfter6, afterUnit.unitMst.curseResistance, afterUnit.unitMst.curseResistance - beforeUnit.unitMst.curseResistance);

        // Exactly one of each OK/NO pair is activated here, relying on setRequireLabelSpriteOff
        // having hidden all of them earlier in this method.
        if (isLvOK)
        {
            EvolutionConditions.LvOK.SetActive(true);
        }
        else
        {
            EvolutionConditions.LvNO.SetActive(true);
        }
        if (isBaseOK)
        {
            EvolutionConditions.BaseOK.SetActive(true);
        }
        else
        {
            EvolutionConditions.BaseNO.SetActive(true);
        }
        if (isGoldOK)
        {
            EvolutionConditions.GoldOK.SetActive(true);
        }
        else
        {
            EvolutionConditions.GoldNO.SetActive(true);
        }

        // When evolution would not change the unit, all after columns, indicators, the arrow and
        // the skill background are hidden; setEvolutionMaterial also disables the evolve button in
        // this case.
        if (beforeUnit.unitMstId == afterUnit.unitMstId)//進化前進化先が一緒だったら
        {
            LabelAfterLv.gameObject.SetActive(false);
            LabelAfterHp.gameObject.SetActive(false);
            LabelAfterAtk.gameObject.SetActive(false);
            LabelAfterDef.gameObject.SetActive(false);
            LabelAfterCost.gameObject.SetActive(false);
            SkillAfter1.gameObject.SetActive(false);
            SkillAfter2.gameObject.SetActive(false);
            SkillAfter3.gameObject.SetActive(false);
            SkillAfter4.gameObject.SetActive(false);
            SkillAfter5.gameObject.SetActive(false);
            SkillAfter6.gameObject.SetActive(false);
            EvolutionConditions.LvOK.SetActive(false);
            EvolutionConditions.LvNO.SetActive(false);
            EvolutionConditions.BaseOK.SetActive(false);
            EvolutionConditions.BaseNO.SetActive(false);
            EvolutionConditions.GoldOK.SetActive(false);
            EvolutionConditions.GoldNO.SetActive(false);
            Arrow.SetActive(false);
            SkillBg.SetActive(false);
        }
        // チュートリアルからのタッチイベント復帰（このページでは何もしない）
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// 「戻る」ボタン押下時のコールバック
    /// 前のページに戻る
    /// </summary>
    public void OnReturnButtonClicked()
    {
        // The previous page name is read with PopHistory(false); the page's pretask is chosen from
        // that name, and the entry is removed with PopHistory(true) only after SwitchPage has been
        // called.
        string history = PageRoot.PopHistory(false);
        ConnectionTask pretask = null;
        if (history == "evolution_base_card_selection_page")
        {
            pretask = new EvolutionPagePretask();
        }
        else
        {
            pretask = new UnitDetailPretask();
        }
        // The chosen pretask is given false for SetUnloadAssetBundleAll before the Clean page
        // switch.
        pretask.SetUnloadAssetBundleAll(false);
        Singleton<PageSwitchManager>.Instance.SwitchPage(history, PageSwitchManager.Effect.Loading
                                               , PageSwitchManager.LoadType.Clean, pretask, null);
        //遷移して使わなかった履歴を削除しておく
        PageRoot.PopHistory(true);
    }

    /// <summary>
    /// 「ベース武将入替」ボタン押下時のコールバック
    /// 進化ベース武将選択ページへ
    /// </summary>
    public void OnBaseChangeButtonClicked()
    {
        if (PageRoot.PeekHistory() == "evolution_base_card_selection_page")
        {
            PageRoot.PopHistory(false); // 戻れる手前が「ベース武将選択」だったら一回飛ばす
            PageRoot.PopHistory(true); // 遷移して使わなかった履歴を削除しておく
        }
        // Whether or not the history was trimmed above, the base selection page is opened with a
        // Clean load and a new EvolutionPagePretask.
        Singleton<PageSwitchManager>.Instance.SwitchPage("evolution_base_card_selection_page", PageSwitchManager.Effect.Loading
                                               , PageSwitchManager.LoadType.Clean, new EvolutionPagePretask(), null);
    }

    /// <summary>
    /// 「合成」ボタン押下時のコールバック
    /// 合成ページへ
    /// </summary>
    public void OnCompositionButtonClicked()
    {
        // During the first-enhancement tutorial, the switch happens only when the selected unit's
        // unitMstId is 50001; for any other unit the click does nothing.
        if (TutorialManager.IsFirstEnhancement())
        {
            var unittomaterial = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
            if (unittomaterial.unitModel.unitMstId == 50001)
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("enhancement_page", PageSwitchManager.Effect.Loading
                                   , PageSwitchManager.LoadType.Clean, new EnhancementPagePretask(), null);
            }
        }
        else
        {
            Singleton<PageSwitchManager>.Instance.SwitchPage("enhancement_page", PageSwitchManager.Effect.Loading
                                               , PageSwitchManager.LoadType.Clean, new EnhancementPagePretask(), null);
        }
    }

    /// <summary>
    /// 「進化」ボタン押下時のコールバック
    /// 進化演出ページへ
    /// </summary>
    public void OnEvolutionButtonClicked()
    {
        // Both models are required; if either is missing the click is ignored and the button stays
        // enabled.
        UnitSelectedModel unitSelectedModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
        UnitEvolutionDetailModel detailModel = Singleton<DataBase>.Instance.GetModel<UnitEvolutionDetailModel>();
        if (unitSelectedModel == null || detailModel == null)
        {
            return;
        }

        // 進化前の書き換え
        var beforeEvolution = ScriptableObject.CreateInstance<UnitSelectedModel>();
        // A new selected-unit model keeps the current unit and dotUnit but takes the pre-evolution
        // data from the detail model, so later pages read the server's evolution data rather than
        // the earlier selection.
        beforeEvolution.unit = unitSelectedModel.unit;
        beforeEvolution.dotUnit = dotUnit;
        beforeEvolution.unitModel = detailModel.unitData;

        // 素材は保持しておく
        var previousModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
        // The four materia fields are copied from the current selected model onto the detail
        // model's unit data; previousModel is read before SetModel, so it is the same model
        // fetched at the top of the method.
        beforeEvolution.unitModel.materiaMst = previousModel.unitModel.materiaMst;
        beforeEvolution.unitModel.materiaMst2 = previousModel.unitModel.materiaMst2;
        beforeEvolution.unitModel.materiaMst3 = previousModel.unitModel.materiaMst3;
        beforeEvolution.unitModel.materiaMst4 = previousModel.unitModel.materiaMst4;

        Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(beforeEvolution);

        // The button's collider is turned off and, on the next line, NGUI events are limited to
        // the LAYER_NONE layer, so no second tap can start another request while this one runs; a
        // failed response restores the event mask.
        EvolutionButton.collider.enabled = false;
        EvolutionButton.GetComponentInChildren<UISprite>().color = DisableColor;
        // チュートリアルからのタッチイベントを無効にする
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
        // The request carries the unit's data id; OnReceiveUnitEvolutionDetailInfo handles the
        // parsed response, and OnEvolutionFinish is passed to StartConnection as its completion
        // callback.
        MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<UnitEvolutionDetailRes>(string.Format("/unit/evolution?unit_data_id={0}", beforeEvolution.unitModel.unitDataId),
                                                                        OnReceiveUnitEvolutionDetailInfo);
        Singleton<BasicConnectionUtility>.Instance.StartConnection(api, OnEvolutionFinish, PageSwitchManager.Effect.None);
    }
    /// <summary>
    /// ヘルプボタン押下時のコールバック
    /// </summary>
    public void OnHelpButtonClicked()
    {
        // Opening help remaps Escape to close the help, fades in every widget in the window, and
        // raises the depth of the unit display's widgets by 100; OnHelpCloseButtonClicked lowers
        // it by 100 again, so the two calls must stay paired or the depths drift.
        HelpWindow.SetActive(true);
        RegistNativeButton(HelpWindow, NativeButtonUtility.buttonType.Escape, OnHelpCloseButtonClicked);
        UIWidget[] widgetList = HelpWindow.GetComponentsInChildren<UIWidget>();
        StartCoroutine(UIWidgetFadein(widgetList));
        ChangeUnitObjectDepth(100);
        // While help is open, base change and evolve cannot be pressed; the evolve sprite is set
        // to white even though its collider is off.
        BaseChangeButton.GetComponent<BoxCollider>().enabled = false;
        EvolutionButton.GetComponent<BoxCollider>().enabled = false;
        EvolutionButton.GetComponentInChildren<UISprite>().color = Color.white;
        HelpButton.SetActive(false);

    }
    /// <summary>
    /// ヘルプのCLOSEボタン押下時のコールバック
    /// </summary>
    public void OnHelpCloseButtonClicked()
    {
        // Closing help maps Escape back to the return action, except during the first-evolution
        // tutorial.
        HelpWindow.SetActive(false);
        if (!TutorialManager.IsFirstEvolution())
        {
            RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
        }
        // This undoes the +100 depth shift applied when help was opened.
        ChangeUnitObjectDepth(-100);
        BaseChangeButton.GetComponent<BoxCollider>().enabled = true;
        UnitEvolutionDetailModel unitDetail = Singleton<DataBase>.Instance.GetModel<UnitEvolutionDetailModel>();
        if (unitDetail != null)
        {
            UserDataModel userdata = unitDetail.user;
            // The evolve button was turned off when help opened, so setEvolutionMaterial is run
            // again to re-enable it only if the conditions still hold; without a detail model it
            // stays off.
            setEvolutionMaterial(unitDetail, userdata);
        }
        HelpButton.SetActive(true);
    }

    /// <summary>
    /// 「売却」ボタン押下時のコールバック
    /// 売却ページへ
    /// </summary>
    public void OnSaleButtonClicked()
    {
        // The sale page is opened with a Clean load and a new UnitSalePretask.
        Singleton<PageSwitchManager>.Instance.SwitchPage("unit_sale_page", PageSwitchManager.Effect.Loading
                                               , PageSwitchManager.LoadType.Clean, new UnitSalePretask(), null);
    }

    /// <summary>
    /// Raises every given widget's alpha from 0 in steps of 0.05, waiting between steps; any step
    /// that would pass 1 is clamped to exactly 1, and the loop ends once alpha exceeds 1.
    /// WaitForSeconds never resumes before the next frame, so the fade lasts at least about twenty
    /// frames.
    /// </summary>
    private IEnumerator UIWidgetFadein(UIWidget[] UIWidgetList)
    {
        float addAlpha = 0.05f;
        float waitTIme = 0.001f;
        float alpha = 0;
        while (alpha <= 1f)
        {
            alpha = (1f < alpha + addAlpha) ? 1f : alpha;
            foreach (UIWidget widget in UIWidgetList)
            {
                widget.alpha = alpha;
            }
            yield return new WaitForSeconds(waitTIme);
            alpha += addAlpha;
        }
        yield return null;
    }

    /// <summary>
    /// Draws a gauge of four pips, child objects named "0" to "3", which appear at values 1, 3, 5
    /// and 7; for example, a value of 5 shows the first three pips. Sprites are reset to the plain
    /// gauge on every call, so highlights from an earlier call are cleared.
    /// </summary>
    private void setSkillCount(GameObject targetObj, int skillNum, int diffNum = 0)
    {

        GameObject skillObj1 = targetObj.transform.FindChild("0").gameObject;
        GameObject skillObj3 = targetObj.transform.FindChild("1").gameObject;
        GameObject skillObj5 = targetObj.transform.FindChild("2").gameObject;
        GameObject skillObj7 = targetObj.transform.FindChild("3").gameObject;
        UISprite spriteObj1 = skillObj1.GetComponent<UISprite>();
        UISprite spriteObj3 = skillObj3.GetComponent<UISprite>();
        UISprite spriteObj5 = skillObj5.GetComponent<UISprite>();
        UISprite spriteObj7 = skillObj7.GetComponent<UISprite>();
        spriteObj1.spriteName = "gauge_abnormal";
        spriteObj3.spriteName = "gauge_abnormal";
        spriteObj5.spriteName = "gauge_abnormal";
        spriteObj7.spriteName = "gauge_abnormal";

        skillObj1.SetActive(false);
        skillObj3.SetActive(false);
        skillObj5.SetActive(false);
        skillObj7.SetActive(false);
        if (skillNum >= 1) skillObj1.SetActive(true);
        if (skillNum >= 3) skillObj3.SetActive(true);
        if (skillNum >= 5) skillObj5.SetActive(true);
        if (skillNum >= 7) skillObj7.SetActive(true);


        // The difference marks pips from the top down, one pip per two points; for example, a
        // value of 5 with a difference of 4 marks pips "2" and "1". Only the exact values 1, 3, 5
        // and 7 have cases, so a value such as 4 shows two pips but never highlights any, and a
        // difference of zero or less marks nothing.
        switch (skillNum)
        {
            case 1:
                if (diffNum >= 1) spriteObj1.spriteName = "gauge_abnormal_after"; break;
            case 3:
                if (diffNum >= 1) spriteObj3.spriteName = "gauge_abnormal_after";
                if (diffNum >= 3) spriteObj1.spriteName = "gauge_abnormal_after"; break;
            case 5:
                if (diffNum >= 1) spriteObj5.spriteName = "gauge_abnormal_after";
                if (diffNum >= 3) spriteObj3.spriteName = "gauge_abnormal_after";
                if (diffNum >= 5) spriteObj1.spriteName = "gauge_abnormal_after"; break;
            case 7:
                if (diffNum >= 1) spriteObj7.spriteName = "gauge_abnormal_after";
                if (diffNum >= 3) spriteObj5.spriteName = "gauge_abnormal_after";
                if (diffNum >= 5) spriteObj3.spriteName = "gauge_abnormal_after";
                if (diffNum >= 7) spriteObj1.spriteName = "gauge_abnormal_after"; break;
        }
    }

    /// <summary>
    /// Walks the unit's evolution material list, summing gold for every entry and filling up to
    /// MaterialMax display slots with each material's sprite, name and held versus required count.
    /// It then decides whether the evolve button is enabled from the material, target, level, money
    /// and chapter-lock checks, and it records requiredGold.
    /// </summary>
    private void setEvolutionMaterial(UnitEvolutionDetailModel detail, UserDataModel user)
    {
        int i = 0; //カウント用
        int consumeGold = 0;
        bool isEvolutionAble = true;
        UnitEvolutionMaterialDataModel[] materialList = detail.unitData.unitMst.unitLostEvolutionMaterial;
        isBaseOK = true;
        for (int p = 0, maximum_p = materialList.Length; p < maximum_p; p++)
        {
            UnitEvolutionMaterialDataModel materialData = materialList[p];
            // Gold is summed for all entries, including any beyond the fourth; for example, 3 ×
            // 100 plus 1 × 500 gives 800.
            consumeGold += materialData.num * materialData.evolutionMaterialMst.gold;
            // Entries beyond MaterialMax still add to the gold total, but they are neither
            // displayed nor checked for shortage.
            if (i < MaterialMax)
            {
                // The sprite name joins an attribute prefix and a rarity suffix; for example,
                // attribute 2 with rarity 4 gives "water_2".
                SpriteMaterial[i].spriteName = getSpritePrefixByAttribute(materialData.evolutionMaterialMst.attribute)
                                             + getSpriteSuffixByRarity(materialData.evolutionMaterialMst.rarity);
                SpriteMaterial[i].gameObject.SetActive(true);
                UnitEvolutionMaterialDataModel have = detail.GetEvolutionMaterialById(materialData.evolutionMaterialMstId);
                int haveNum = 0;
                if ( have != null)
                {
                    haveNum = have.num;
                }
                // A material the player does not own counts as zero held; a shortage shows
                // "(held/required)" in red, such as "(1/3)", and fails both the evolve and base
                // checks.
                if (haveNum < materialData.num)
                {
                    LabelMaterial[i].text = string.Format("[ff0000]{0}[-]", materialData.evolutionMaterialMst.name);
                    LabelMaterialCount[i].text = string.Format("[ff0000]({0}/{1})[-]", haveNum, materialData.num);
                    SpriteMaterial[i].color = DisableColor;
                    isEvolutionAble = false;
                    isBaseOK = false;
                }
                else
                {
                    LabelMaterial[i].text = string.Format("[3c0000]{0}[-]", materialData.evolutionMaterialMst.name);
                    // When enough is held, the required count is shown on both sides, so holding 5
                    // of 3 displays "(3/3)".
                    LabelMaterialCount[i].text = string.Format("[3c0000]({0}/{1})[-]", materialData.num, materialData.num);
                    SpriteMaterial[i].color = Color.white;
                }
                i++;
            }
        }

        // Slots left unused are hidden; with an empty material list all four are hidden and the
        // consume gold is 0.
        for (; i < MaterialMax; i++)
        {
            SpriteMaterial[i].gameObject.SetActive(false);
        }

        LabelConsumeGold.text = consumeGold.ToString();
        requiredGold = consumeGold;
        // The evolve button is disabled if any of these holds: a material is short, the target
        // unit id is below 1, the level is too low, money is short, the target id equals the
        // current id, or the chapter lock applies.
        if (detail.unitDataAfterEvolution.unitMstId < 1)
        {
            isEvolutionAble = false;
        }
        if (detail.unitData.unitMst.evolutionableLevel > detail.unitData.unitLevel)
        {
            isEvolutionAble = false;
        }
        if (user.virtualMoney < consumeGold)
        {
            // Only the gold label is turned red here; its plain value was set by OnEnable before
            // this call.
            LabelGold.text = string.Format("[ff0000]{0}[-]", user.virtualMoney.ToString());
            isEvolutionAble = false;
            isGoldOK = false;
        }
        //進化前＆進化先の武将が一緒だったら
        if (detail.unitData.unitMstId == detail.unitDataAfterEvolution.unitMstId)
        {
            isEvolutionAble = false;
        }
        
        if (isMajorCharacter(detail.unitData, user))
        {
            isEvolutionAble = false;
        }

        // The enabled path only turns the collider back on and whitens the sprite, while the
        // disabled path also removes the click handler with UnregistUIButton.
        if (isEvolutionAble)
        {
            EvolutionButton.collider.enabled = true;
            EvolutionButton.GetComponentInChildren<UISprite>().color = Color.white;
        }
        else
        {
            UnregistUIButton(EvolutionButton);
            EvolutionButton.collider.enabled = false;
            EvolutionButton.GetComponentInChildren<UISprite>().color = DisableColor;
        }
    }

    /// <summary>
    /// Attributes 1 to 5 map to a prefix; any other value gives an empty prefix, so the sprite name
    /// becomes the rarity suffix alone.
    /// </summary>
    private string getSpritePrefixByAttribute(int attr)
    {
        switch (attr)
        {
            case 1: //赤
                return "fire_";
            case 2: //青
                return "water_";
            case 3: //緑
                return "wind_";
            case 4: //聖
                return "bright_";
            case 5: //闇
                return "dark_";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Rarities 3 to 6 map to the suffixes "1" to "4", which is the rarity minus 2; any other
    /// rarity gives an empty suffix.
    /// </summary>
    private string getSpriteSuffixByRarity(int rarity)
    {
        switch (rarity)
        {
            case 3: // ★３
                return "1";
            case 4: // ★４
                return "2";
            case 5: // ★５
                return "3";
            case 6: // ★６
                return "4";
            default:
                return string.Empty;
        }
    }
    /// <summary>
    /// On success the returned evolution data replaces the detail model, and a PartyCostOverModel
    /// is stored with the before and after deck costs and a flag that is true only when
    /// partyCostOver equals 1. The unit list, if one is loaded, is marked to be fetched again. On
    /// failure the warning is logged, touch input is restored, and OnEnable is run again to rebuild
    /// the page and re-evaluate the evolve button.
    /// </summary>
    private void OnReceiveUnitEvolutionDetailInfo(UnitEvolutionDetailRes res)
    {
        if (res.header.IsSuccess())
        {
            Singleton<DataBase>.Instance.SetModel(res.evolution);

            var model = ScriptableObject.CreateInstance<PartyCostOverModel>();
            model.isPartyCostOver = (res.evolution.partyCostOver == 1) ? true : false;
            model.beforeCost = res.evolution.unitData.unitMst.deckCost;
            model.afterCost = res.evolution.unitDataAfterEvolution.unitMst.deckCost;

            Singleton<DataBase>.Instance.SetModel(model);

            if (Singleton<DataBase>.Instance.GetModel<UnitListModel>() != null)
            {
                Singleton<DataBase>.Instance.GetModel<UnitListModel>().needGetApi = true;
            }

            // パーティー情報の再取得
            Singleton<DataBase>.Instance.SetModel<PartyModel[]>(null);
            
        }
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
            OnEnable();
        }
    }

    /// <summary>
    /// Builds the post-evolution selected-unit model from the detail model, with the after data as
    /// unitModel and the before data in unitModelBeforeEvo. The materia fields are copied from the
    /// model stored when evolve was pressed. It clears the Escape mapping and opens the effect page
    /// with a Normal load.
    /// </summary>
    private void OnEvolutionFinish()
    {
        UnitSelectedModel unitSelectedModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
        UnitEvolutionDetailModel detailModel = Singleton<DataBase>.Instance.GetModel<UnitEvolutionDetailModel>();
        if (unitSelectedModel != null)
        {
            FlurryManager.Instance.LogEvent("Awaken Unit");
            var afterEvolution = ScriptableObject.CreateInstance<UnitSelectedModel>();
            afterEvolution.unit = unitSelectedModel.unit;
            afterEvolution.dotUnit = dotUnit;
            afterEvolution.unitModel = detailModel.unitDataAfterEvolution;
            afterEvolution.unitModelBeforeEvo = detailModel.unitData;

            // 素材は保持しておく
            var previousModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
            afterEvolution.unitModel.materiaMst = previousModel.unitModel.materiaMst;
            afterEvolution.unitModel.materiaMst2 = previousModel.unitModel.materiaMst2;
            afterEvolution.unitModel.materiaMst3 = previousModel.unitModel.materiaMst3;
            afterEvolution.unitModel.materiaMst4 = previousModel.unitModel.materiaMst4;

            Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(afterEvolution);

            RegistNativeButton(null, NativeButtonUtility.buttonType.Escape, null);
            Singleton<PageSwitchManager>.Instance.SwitchPage("evolution_effect_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new EvolutionEffectPagePretask(), null);
        }
        // Money is reduced locally by requiredGold even when no selected model exists; for
        // example, 10000 − 800 leaves 9200.
        UserDataModel userModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
        if (userModel != null)
        {
            userModel.virtualMoney -= requiredGold;
        }
    }

    /// <summary>
    /// Removes every child under UnitTrans, including any earlier character model, then adds a
    /// fresh UnitBase prefab instance. Its collider is turned off so the tile does not react to
    /// taps, and it is initialized with the given model outside sale mode. Destroy takes effect at
    /// the end of the frame, so iterating the children while destroying them does not disturb the
    /// loop.
    /// </summary>
    public GameObject CreateThumbnail(UnitSimpleModel unitModel)
    {
        // 以前のunitBaseオブジェは削除
        foreach (Transform child in UnitTrans)
        {
            GameObject.Destroy(child.gameObject);
        }

        GameObject tile = GameObjectUtility.AddChild(UnitTrans.gameObject, UnitBase);
        GameObjectUtility.Reset(tile);
        tile.collider.enabled = false;

        UnitBaseController baseScript = tile.GetComponent<UnitBaseController>();
        baseScript.UnitModel = unitModel;
        baseScript.isInSale = false;
        baseScript.Init();

        return tile;
    }
    /// <summary>
    /// Hides all six indicators so that OnEnable can activate exactly one of each OK/NO pair.
    /// </summary>
    private void setRequireLabelSpriteOff()
    {
            EvolutionConditions.LvOK.SetActive(false);
            EvolutionConditions.LvNO.SetActive(false);
            EvolutionConditions.BaseOK.SetActive(false);
            EvolutionConditions.BaseNO.SetActive(false);
            EvolutionConditions.GoldOK.SetActive(false);
            EvolutionConditions.GoldNO.SetActive(false);
    }
    /// <summary>
    /// Shifts the depth of every UIWidget under UnitTrans, both the thumbnail's and the character
    /// model's; GetComponentsInChildren without arguments skips inactive objects, so widgets that
    /// are hidden at call time are not shifted.
    /// </summary>
    public void ChangeUnitObjectDepth(int addDepth)
    {
        UIWidget[] widgetList = UnitTrans.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in widgetList)
        {
            widget.depth += addDepth;
        }
    }
    /// <summary>
    /// Returns true, which blocks evolution, only for units flagged majorCharacter == 1 whose id
    /// has a case below. The first case compares a scaled questId: a value below 100000 is
    /// multiplied by 10, so 10018 becomes 100180, which is ≤ 100181 and stays locked, while 100190
    /// would unlock. The other cases compare chapterId directly, and any other id returns false.
    /// </summary>
    private bool isMajorCharacter(UnitSimpleModel model,UserDataModel user)
    {
        if (model.unitMst.majorCharacter == 1)
        {
            int setChapterId = user.questId;
            if (setChapterId < 100000)
            {
                setChapterId = setChapterId * 10;
            }
            switch (model.unitMstId)
            {
                case 50001: //エル
                    return setChapterId <= 100181; // 3-1クリア時点で鍵あり

                case 50002: //ミスティ
                    return user.chapterId <= 5; // 5クリア時点で鍵あり

                case 50003: //ラック
                    return user.chapterId <= 7; // 7クリア時点で鍵あり

                case 50004: //ユサーリカ
                    return user.chapterId <= 9; // 9クリア時点で鍵あり

                case 50005: //シャーロット
                    return user.chapterId <= 12; // 12クリア時点で鍵あり

                default:
                    return false;

            }
        }
        else
            return false;
    }
}
