/*
 * Runs a three-step retire popup: OK moves the state from confirm to warning to commit, and each
 * step changes the label text and which buttons are shown, until only Home remains. Enabling
 * resets to confirm, limits NGUI input to the popup layer, maps the device back key to cancel, and
 * replays the scale-in tween; disabling restores the Default layer. Cancel in the first two steps
 * closes the popup, restores battle input, resumes time and returns to the battle page. Home
 * builds a lost result from the current battle data, queues the battle-end and home-refresh
 * pretasks, hides the battle page and loads the home scene.
 */
using UnityEngine;
using System.Linq;

[RequireComponent(typeof(UISprite))]
public class BattleRetirePageController : UIControllerBase
{
    public Camera		    NGUICamera;
    public GameObject       OKButton;
    public GameObject       CancelButton;
    public GameObject       HomeButton;
    public UILabel          RetireTextLabel;

    public GameObject       PopUpPanel;

    /// <summary>
    /// Current step of the flow. OnEnable and OnDisable reset it to STATE_CONFIRM, and only
    /// OnOKButtonClicked moves it forward.
    /// </summary>
    public RetireState      state = RetireState.STATE_CONFIRM;

    /// <summary>
    /// These are localization keys, not display text; ApplyRetireText passes the key for the
    /// current state to Daldatra.Localization.getText.
    /// </summary>
    public string           RetireConfirmText;
    public string           RetireWarningText;
    public string           RetireCommitText;

    public enum RetireState
    {
        STATE_CONFIRM,
        STATE_WARNING,
        STATE_COMMIT,
    }

	// Use this for initialization
	void Awake () {
        if (HomeButton != null)
        {
            // When the tutorial forbids going home, the button is unregistered and greyed, so in
            // the commit step it is shown without the OnHomeButtonClicked handler.
            if (!TutorialManager.CanOpenHome())
            {
                UnregistUIButton(HomeButton);
                HomeButton.GetComponentInChildren<UISprite>().color = Color.gray;
            }
            else
            {
                RegistUIButtonWithoutDelay(HomeButton, "OnHomeButtonClicked");
            }
        }

        if (OKButton != null)
        {
            RegistUIButtonWithoutDelay(OKButton, "OnOKButtonClicked");
        }
        if (CancelButton != null)
        {
            RegistUIButtonWithoutDelay(CancelButton, "OnCancelButtonClicked");
        }
	}

       
    
    protected void OnEnable()
           {
        // Each opening starts from the first step, even if the popup was last closed in the
        // warning or commit step.
        state = RetireState.STATE_CONFIRM;
        ApplyButtonActivity();

        ApplyRetireText();

        SetAtlasTexture();
		SetLabelText();
        // Turning the panel off and then on makes its own disable and enable handlers run again,
        // even if it was already active.
        PopUpPanel.SetActive (false);
        PopUpPanel.SetActive (true);
        
        // The back key acts like Cancel, so it closes the popup from the first two steps and does
        // nothing in the commit step.
        RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnCancelButtonClicked);
        if ( NGUICamera != null ) {
            // While the popup is up, this camera delivers events only to the 2dPOPUP layer; the
            // mask is one bit per layer, so layer index 8 would give 256.
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << LayerMask.NameToLayer("2dPOPUP"));
		}

        TweenScale tweenScale = PopUpPanel.GetComponent<TweenScale>();
        // The configured curve is saved before TweenScale.Begin and assigned again afterwards, so
        // the panel keeps its set easing.
        AnimationCurve animationCurve = tweenScale.animationCurve;
        tweenScale = TweenScale.Begin(PopUpPanel, tweenScale.duration, tweenScale.to);
        tweenScale.animationCurve = animationCurve;
        tweenScale.from = Vector3.zero;
        // Scaling from zero with ignoreTimeScale keeps the animation running whatever
        // Time.timeScale is.
        tweenScale.ignoreTimeScale = true;
        tweenScale.Play();
        
    }

    protected void OnDisable()
    {
        // Unlike cancel, this does not change the BattleUICamera mask and does not resume
        // TimeManager.
        state = RetireState.STATE_CONFIRM;
        PopUpPanel.SetActive(false);

        if (NGUICamera != null)
        {
           NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << LayerMask.NameToLayer("Default"));
        }
    }




    public void ShowPopUpPanel()
    {
        // Calls the enable handler directly, so the state reset, text, tween and back-key
        // registration run again without Unity toggling the object.
        OnEnable();
    }
    public void UnShowPopUpPanel()
    {
        OnDisable();
    }

    /// <summary>
    /// Reached only from the Home button, which ApplyButtonActivity shows only in the commit step.
    /// </summary>
    public void OnHomeButtonClicked()
    {
        // 戻る場合はkamcord撮影を停止する
        Kamcord.StopRecording();
        KamcordManager.Instance.isRecordingEnabled = false;

        // TimeManagerのポーズを解除する
        Singleton<TimeManager>.Instance.Resume();

        // ホーム画面にタスクを作成する
        CommonPretaskProxy pretaskProxy = new CommonPretaskProxy();
        // Filled from the current battle so the battle-end pretask can report the retire. If there
        // is no BattleDataModel, only win=false is set and every other field keeps its default.
        BattleResultModel resultModel = ScriptableObject.CreateInstance<BattleResultModel>();
        BattleDataModel battleData = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();

        if (battleData != null)
        {
            resultModel.battleId = battleData.battleId;
            resultModel.questId = battleData.questId;
            resultModel.questStepId = battleData.questStepId;
            resultModel.massId = battleData.massId;
            resultModel.partyDataId = battleData.partyDataId;
            resultModel.unitGainExp = battleData.unitGainExp;
            resultModel.strengthenPoint = battleData.strengthenPoint;

            // Sized to match the party, but its entries are left null here.
            resultModel.unitStatus = new PartyUnitStatusModel[battleData.partyUnit.Length];

            // Only the fields for the active battle type are copied. Competition and joint
            // distances are sent as zero, and any other type copies nothing extra.
            switch ((BattleType)battleData.battleType)
            {
                case BattleType.Daily:
                    resultModel.dayQuestId = battleData.dayQuestId;
                    resultModel.dayQuestDifficulty = battleData.dayQuestDifficulty;
                    break;

                case BattleType.Competition:
                    resultModel.competitionQuestId = battleData.competitionQuestId;
                    resultModel.competitionDistance = 0;
                    break;

                case BattleType.Joint:
                    resultModel.jointQuestId = battleData.jointQuestId;
                    resultModel.jointDistance = 0;
                    break;

                case BattleType.Tower:
                    resultModel.towerMstId = battleData.towerMstId;
                    resultModel.towerDifficulty = battleData.towerDifficulty;
                    resultModel.towerStageNum = battleData.towerStageNum;
                    break;
            }
        }
        resultModel.win = false;

        // Added before the home-refresh pretask; both go to SwitchScene through pretaskProxy.
        pretaskProxy.AddPreTask(new BattleEndPreTask(resultModel));

        // Homeページ更新
        pretaskProxy.AddPreTask(new HomePagePretask(true));

        // バトル画面の非表示
        GameObject battlePage = GameObject.Find("/battle_scene/battle_page");
        // Marks the battle context as retired and hides the page before the scene switch starts.
        if (battlePage != null)
        {
            BattleMainPage bMainPage = battlePage.GetComponent<BattleMainPage>();
            if (bMainPage != null)
            {
                bMainPage.battleContext.isRetired = true;
            }
            battlePage.SetActive(false);
        }

        // すべてのSEを止める
        Singleton<SoundManager>.Instance.StopAllSound(false);

        Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "home_page", PageSwitchManager.Effect.Loading, pretaskProxy);
        
    }


    public void OnOKButtonClicked()
    {
        // Each OK press advances one step, so two presses take confirm to commit. In the commit
        // step OK is hidden and this case does nothing.
        switch (state)
        {
            case RetireState.STATE_CONFIRM:
                {
                    state = RetireState.STATE_WARNING;
                }
                break;

            case RetireState.STATE_WARNING:
                {
                    state = RetireState.STATE_COMMIT;
                }
                break;

            case RetireState.STATE_COMMIT:
                {

                }
                break;
        }
        // Buttons and text are refreshed after every press so they match the new step.
        ApplyButtonActivity();
        ApplyRetireText();

    }

    public void OnCancelButtonClicked()
    {
		// Confirm and warning cancel the same way. Commit does nothing; Cancel is hidden there, so
		// the back key is its only route.
		switch (state)
        {
            case RetireState.STATE_CONFIRM:
                {
                    PopUpPanel.SetActive(false);

                    if (NGUICamera != null)
                    {
                        NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << LayerMask.NameToLayer("Default"));
                    }
                    // Assumes an object tagged BattleUICamera with a UICamera exists. Its mask
                    // goes back to the 2D GUI layer so the battle controls respond again.
                    GameObject.FindGameObjectWithTag("BattleUICamera").GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_2DGUI);
                    // TimeManagerのポーズを解除する
                    Singleton<TimeManager>.Instance.Resume();

                    Singleton<PageSwitchManager>.Instance.SwitchPage("battle_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Normal, null, null);
                    // リタイア画面からキャンセルボタン押したときにスキル演出再生
                    BattleUI battleUI = FindObjectOfType(typeof(BattleUI)) as BattleUI;
                    if( battleUI ) battleUI.RegisterNativeBack();
                }
                break;

            case RetireState.STATE_WARNING:
                {
                    PopUpPanel.SetActive(false);

                    if (NGUICamera != null)
                    {
                        NGUICamera.GetComponent<UICamera>().eventReceiverMask = (int)(1 << LayerMask.NameToLayer("Default"));
                    }
                    GameObject.FindGameObjectWithTag("BattleUICamera").GetComponent<UICamera>().eventReceiverMask = (int)(1 << Config.LAYER_2DGUI);
                    // TimeManagerのポーズを解除する
                    Singleton<TimeManager>.Instance.Resume();

                    Singleton<PageSwitchManager>.Instance.SwitchPage("battle_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Normal, null, null);
                    // リタイア画面からキャンセルボタン押したときにスキル演出再生
                    BattleUI battleUI = FindObjectOfType(typeof(BattleUI)) as BattleUI;
                    if( battleUI ) battleUI.RegisterNativeBack();
                }
                break;

            case RetireState.STATE_COMMIT:
                {

                }
                break;
        }
        // The state is unchanged on cancel, so this redraws the same step even though the panel is
        // now hidden.
        ApplyButtonActivity();
        ApplyRetireText();

    }

    public void ApplyRetireText()
    {
        switch (state)
        {
            case RetireState.STATE_CONFIRM:
                {
                    RetireTextLabel.text = Daldatra.Localization.getText(RetireConfirmText);

                }
                break;

            case RetireState.STATE_WARNING:
                {
                    RetireTextLabel.text = Daldatra.Localization.getText(RetireWarningText);
                }
                break;

            case RetireState.STATE_COMMIT:
                {
                    RetireTextLabel.text = Daldatra.Localization.getText(RetireCommitText);
                }
                break;
        }
    }

    /// <summary>
    /// Confirm and warning show OK and Cancel, and commit shows only Home. All three buttons must
    /// be assigned, because nothing here checks them for null.
    /// </summary>
    public void ApplyButtonActivity()
    {
        switch (state)
        {
            case RetireState.STATE_CONFIRM:
                {
                    OKButton.SetActive(true);
                    CancelButton.SetActive(true);
                    HomeButton.SetActive(false);
                }
                break;

            case RetireState.STATE_WARNING:
                {
                    OKButton.SetActive(true);
                    CancelButton.SetActive(true);
                    HomeButton.SetActive(false);
                }
                break;

            case RetireState.STATE_COMMIT:
                {
                    OKButton.SetActive(false);
                    CancelButton.SetActive(false);
                    HomeButton.SetActive(true);
                }
                break;
        }
    }
}
