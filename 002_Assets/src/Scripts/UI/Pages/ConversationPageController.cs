/*
 * Runs a scripted conversation screen. Each step reads one dialogue record from SerifListModel and
 * uses it to set up to five character portraits with faces, a background, emotion and screen
 * effects, music, voice and sound, and the speaker and line text, which can be typed out over
 * time. Replays started from the menu story or unit detail pages walk the list by index
 * (MenuStorySerifIndex). Other conversations follow record orders: currentOrder is shown, then
 * nextOrder is loaded from the record's serifGoto. When nextOrder reaches -1, a long chain keyed
 * on SerifId and currentOrder updates the tutorial status on the server and switches to the next
 * page or scene. OnEnable sets the starting order and list, then calls GoNext directly or after
 * the timed ShowStoryTitle → StartFade → StartConversation sequence. Fades turn off input until
 * OnFadeFinished turns it back on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Uses the base-class helpers RegistUIButton, RegistUIButtonWithoutDelay, UnregistUIButton and
/// RegistNativeButton to route taps and the native escape key to the public handlers below.
/// </summary>
public class ConversationPageController : UIControllerBase
{
	/// <summary>
	/// Its camera is switched on by ShowStoryTitle and again by every GoNext call, so the page
	/// renders even if something else turned it off in between.
	/// </summary>
	public Camera Cam;

	public GameObject SkipButton;
	public GameObject FrameButton;
	public GameObject Icon;
	/// <summary>
	/// Text box frame. TestIfMustDisplayTextBox shows or hides it after each line is set.
	/// </summary>
	public GameObject FrameObject;

	/// <summary>
	/// Tint used for characters whose status is not 1, so only the lit speaker keeps the white
	/// colour. Both setCharacterLight and GoBackTween tween towards it.
	/// </summary>
	public Color BackColor;

	public UILabel LabelTitle;
	public UILabel LabelContent;
	public UICamera NGUICamera;
	
	public UITexture TextureBG;
	/// <summary>
	/// Shown only when a record's background name is "transparent". The normal TextureBG is hidden
	/// in that case.
	/// </summary>
	public UITexture TransparentTextureBG;
	public UITexture TextureLeft;
	public UITexture TextureLeftBehind;
	public UITexture TextureCenter;
	/// <summary>
	/// Middle-slot texture used only for item images. Images whose names carry the materia_,
	/// evolutionmaterial_ or pentagram_ prefix are drawn here instead of in TextureCenter.
	/// </summary>
	public UITexture TextureCenterMat;
	public UITexture TextureRight;
	public UITexture TextureRightBehind;
	
	/// <summary>
	/// Face overlays drawn over the body textures. Update copies each body's current colour onto
	/// its enabled face, so dimming tweens on the body also dim the face.
	/// </summary>
	public UITexture FaceLeft;
	public UITexture FaceLeftBehind;
	public UITexture FaceCenter;
	public UITexture FaceRight;
	public UITexture FaceRightBehind;

	/// <summary>
	/// The effect currently on screen. It is either one of the two fade objects assigned below,
	/// which are reused, or an instance cloned from effects. StopEffect deactivates it and destroys
	/// it only when asked to.
	/// </summary>
	private GameObject effectObject;
	/// <summary>
	/// Indexed by the effect number after DisplayEffect has subtracted one. Indexes 2 to 5 never
	/// reach this array because they are handled as fades.
	/// </summary>
	public GameObject[] effects;
	public GameObject whiteFadeEffect;
	public GameObject blackFadeEffect;
	/// <summary>
	/// Set by FadeEffect and cleared by non-fade effects and by each index-mode GoNext. Callers
	/// pass forceDestroy: !previousEffectWasFade to StopEffect, so a fade object held in
	/// effectObject is only deactivated. In index mode the flag also lets GoNext pass its
	/// section-end fade guard once the fade has started.
	/// </summary>
	private bool previousEffectWasFade = false;
	/// <summary>
	/// Set inside DisplayEffect's FadeEffect calls through an assignment expression. OnFadeFinished
	/// reads it, and advances the conversation automatically only after a fade that ended opaque
	/// (false).
	/// </summary>
	private bool currentFadeIsFadeIn;

    /// <summary>
    /// Shaken by the background-vibration effect and stopped in StopAction.
    /// </summary>
    public GameObject rootEffect;
    /// <summary>
    /// Parent for effect instances cloned from the effects array.
    /// </summary>
    public GameObject panelEffect;

    public GameObject conversationLeftPanel;
    public GameObject conversationMiddlePanel;
    public GameObject conversationRightPanel;

    /// <summary>
    /// Chapter title card shown by ShowStoryTitle before the dialogue starts. The dialog panel is
    /// hidden while the card is up.
    /// </summary>
    public GameObject storyPanel;
    public GameObject dialogPanel;

    public UILabel chapter;
    public UILabel subChapter;
    public UILabel storyTitle;

    /// <summary>
    /// Set in OnEnable when a StoryMstModel is stored. It stays true through the title-card
    /// sequence and is cleared at the end of the first GoNext, after the three character panels
    /// have been faded in.
    /// </summary>
    private bool showStory = false;

    /// <summary>
    /// True only when none of the four tutorial cases checked in OnEnable hides the skip button. It
    /// decides whether the escape key is mapped to skip and whether the button is shown again after
    /// the title card.
    /// </summary>
    private bool mustShowSkipButton = false;
    /// <summary>
    /// Local offsets for the emotion parent of each slot, chosen by slot and emotion in
    /// GetEmotionPosition. The default left angry offset is (-10, 7.5, 0). All other defaults are
    /// zero and can be set in the inspector.
    /// </summary>
    public Vector3 LeftCharacterAngryPosition = new Vector3(-10.0f, 7.5f, 0.0f);
    public Vector3 MiddleCharacterAngryPosition = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3 RightCharacterAngryPosition = new Vector3(0.0f, 0.0f, 0.0f);

    public Vector3 LeftCharacterFunPosition = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3 MiddleCharacterFunPosition = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3 RightCharacterFunPosition = new Vector3(0.0f, 0.0f, 0.0f);

    public Vector3 LeftCharacterSweatPosition = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3 MiddleCharacterSweatPosition = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3 RightCharacterSweatPosition = new Vector3(0.0f, 0.0f, 0.0f);

    public Vector3 LeftCharacterNegativePosition = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3 MiddleCharacterNegativePosition = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3 RightCharacterNegativePosition = new Vector3(0.0f, 0.0f, 0.0f);

    /// <summary>
    /// Uniform scale given to every emotion instance. In the right slot the x scale is negated for
    /// every emotion except fun, which mirrors the prefab.
    /// </summary>
    public float emotionScale = 1.0f;
    public GameObject angryEmotion;
    public GameObject funEmotion;
    public GameObject negativeEmotion;
    public GameObject sweatEmotion;

    /// <summary>
    /// The left, middle and right fields hold the latest instance created by LaunchEmotionPrefab
    /// for that slot. StopEmotion destroys them.
    /// </summary>
    GameObject LeftCharacterEmotion;
    GameObject LeftBehindCharacterEmotion;
    GameObject MiddleCharacterEmotion;
    GameObject RightCharacterEmotion;
    GameObject RightBehindCharacterEmotion;

    public GameObject LeftCharacterEmotionParent;
    public GameObject MiddleCharacterEmotionParent;
    public GameObject RightCharacterEmotionParent;


    /// <summary>
    /// In order mode currentOrder is the record on screen and nextOrder is that record's serifGoto.
    /// A nextOrder of -1 sends the next GoNext into the end-of-sequence routing. currentOrder is
    /// copied into TutorialManager.order each time a record is shown.
    /// </summary>
    public int currentOrder;
    public int nextOrder;

    /// <summary>
    /// Selects the end-of-sequence route in GoNext. A value of 1 uses the currentOrder thresholds,
    /// and the values 10001 to 10032 each have their own branch.
    /// </summary>
    public int SerifId;
    /// <summary>
    /// Copied from TutorialManager every frame in Update. Nothing in this class reads them back.
    /// </summary>
    public int TutorialStep;
    public int TutorialPptId;

    /// <summary>
    /// Reset on every enable: false during the fourth battle, so lines appear at once, and true
    /// otherwise.
    /// </summary>
    public bool useTypewriter = true;
    /// <summary>
    /// Set by the skip handler. The next OnFrameButtonClicked clears it and shows the full current
    /// line instead of advancing, even if no typewriter is attached.
    /// </summary>
    public bool useSkipButton = false;

    /// <summary>
    /// Amount (x, y) and time passed to iTween.ShakePosition. The character values are used by
    /// action 5, the background values by effect 7 after DisplayEffect has subtracted one.
    /// </summary>
    public Vector2 characterVibrationCoordinate = new Vector2(0.15f, 0.05f);
    public float characterVibrationSpeed = 1.5f;
    public Vector2 backgroundVibrationCoordinate = new Vector2(0.05f, 0.0f);
    public float backgroundVibrationSpeed = 0.6f;

    /// <summary>
    /// The record currently on screen. OnFrameButtonClicked rebuilds the full line from it, and
    /// setBackground loads its background, so it must be assigned before setBackground runs.
    /// </summary>
    SerifDetailModel detailModel;
    UserDataModel userData;
    /// <summary>
    /// Index-mode cursor. It points one past the record on screen: GoNext reads the record at this
    /// index and then increments it, so the current record is at MenuStorySerifIndex - 1. It is
    /// reset to 0 whenever a replay ends.
    /// </summary>
    int MenuStorySerifIndex = 0;

    /// <summary>
    /// Orders that, when SerifId is 1, end a conversation during the fourth battle by switching
    /// back to battle_page. TutorialManager.order is then set to the order after them.
    /// </summary>
    private static HashSet<int> backToBattleOrdersInForthBattle = new HashSet<int>() { 150, 152, 155 };

	void Awake()
	{
	}
	// Use this for initialization
	void Start () {
	
	}

    /// <summary>
    /// Undoes the button registrations made in OnEnable. Every enable registers both buttons again.
    /// </summary>
    void OnDisable()
    {
        if (SkipButton != null)
        {
            UnregistUIButton(SkipButton);
        }
        if (FrameButton != null)
        {
            UnregistUIButton(FrameButton);
        }
    }

    /// <summary>
    /// Prepares a new conversation in this order: labels, button wiring, typewriter choice, user
    /// data, start position, skip button, and then either the title card or the first line. The
    /// start position must be set before GoNext runs, because GoNext reads nextOrder or
    /// MenuStorySerifIndex straight away.
    /// </summary>
    void OnEnable()
    {
        SetAtlasTexture(false);
        SetLabelText(false);

        if (SkipButton != null)
        {
            RegistUIButton(SkipButton, "OnSkipButtonClicked");
        }
        if (FrameButton != null)
        {
            // This runs before the fourth-battle branch below sets Time.timeScale to 0, so it sees
            // the time scale from before this enable. A paused game gets the no-delay
            // registration, otherwise a 0.5 delay is passed.
            if (Time.timeScale == 0.0f)
            {
                RegistUIButtonWithoutDelay(FrameButton, "OnFrameButtonClicked", UIButtonMessage.Trigger.OnClick, 0.0f, "Dummy for silent");
            }
            else
            {
                RegistUIButton(FrameButton, "OnFrameButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "Dummy for silent");
            }
        }

        // Surpress typewriter effect in Fourth Battle from the following reason.
        // OnEnable() is called simultaneously with another UI's OnEnable(), conversation_page "SkipButton" 
        // and targetUISoftBarrier "qcui_common_all(Clone)" are registered at same time, 
        // priority of "qcui_common_all(Clone)" is so higher that clicked OnFrameButtonClicked() is disregarded.
        if (TutorialManager.IsFourthBattle())
        {
            // Pauses the game while the conversation sits on top of the fourth battle. Typing is
            // turned off at the same time, so each tap shows or advances a whole line.
            Time.timeScale = 0.0f;
            useTypewriter = false;
        }
        else
        {
            useTypewriter = true;
        }

        userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
        // When no user data is cached, a /user request is started and OnReceiveUserInfo stores the
        // reply. Until it arrives userData stays null and the hero-name substitution in GoNext is
        // skipped.
        if (userData == null)
        {
            var request = MsgPackDataAPI.CreateConnection<UserDataRes>("/user", OnReceiveUserInfo);
            Singleton<BasicConnectionUtility>.Instance.StartConnection(request, null);
        }

        // A tutorial in progress, up to the given step, resumes at TutorialManager's saved order
        // and serif id. Anything else starts at order 1 of the first serif list held in the
        // database.
        if (TutorialManager.inTutorial &&
            TutorialManager.step <= TutorialManager.tutorialLastStepBeforeUnitStoryPossible)
        {
            nextOrder = currentOrder = TutorialManager.order;
            SerifId = TutorialManager.serif_id;
        }
        else
        {
            nextOrder = currentOrder = 1;

            // get Serif Id
            SerifListModel serifModel = Singleton<DataBase>.Instance.GetModel<SerifListModel>();
            // Needs a stored SerifListModel with at least one entry. An empty list throws here
            // before anything is shown.
            SerifId = serifModel.serifList[0].serifId;
        }

        // check spech skip button and show flag
        if (TutorialManager.IsFourthBattle())
        {
            SkipButton.SetActive(false);
        }
        else if (TutorialManager.IsFirstNormalSummon())
        {
            SkipButton.SetActive(false);
        }
        else if (TutorialManager.IsFirstEnhancement())
        {
            SkipButton.SetActive(false);
        }
        else if (TutorialManager.IsFirstQuest())
        {
            SkipButton.SetActive(false);
        }
        else
        {
            mustShowSkipButton = true;
        }
        

        // check story flag
        StoryMstModel model = Singleton<DataBase>.Instance.GetModel<StoryMstModel>();
        if (model != null)
        {
            showStory = true;
        }
        
        // initialize copnversation page
        if (showStory)
        {
            ShowStoryTitle();
        }
        else
        {
            GoNext();
            enableUserClick();
        }

        // The collider is turned back on here because OnSkipButtonClicked turns it off on every
        // press.
        SkipButton.GetComponent<BoxCollider>().enabled = true;
        if (mustShowSkipButton)
        {
            // Maps the platform escape/back button to skip only when skipping is allowed for this
            // conversation.
            RegistNativeButton(SkipButton, NativeButtonUtility.buttonType.Escape, OnSkipButtonClicked);
        }
    }

    /// <summary>
    /// Mirrors tutorial progress into the inspector fields and keeps each visible face the same
    /// colour as its body while the body's colour tween runs.
    /// </summary>
    void Update()
    {
        TutorialStep = TutorialManager.step;
        TutorialPptId = TutorialManager.ppt_id;

        if (FaceLeft.enabled)
        {
            FaceLeft.color = TextureLeft.color;
        }

        if (FaceLeftBehind.enabled)
        {
            FaceLeftBehind.color = TextureLeftBehind.color;
        }

        if (FaceRight.enabled)
        {
            FaceRight.color = TextureRight.color;
        }

        if (FaceRightBehind.enabled)
        {
            FaceRightBehind.color = TextureRightBehind.color;
        }

        if (FaceCenter.enabled)
        {
            FaceCenter.color = TextureCenter.color;
        }

    }

    /// <summary>
    /// Shows the chapter title over an opaque black overlay with every portrait and panel hidden,
    /// then calls StartFade after 2 seconds. The first record's background is loaded now, so it is
    /// already in place when the black overlay fades away.
    /// </summary>
    private void ShowStoryTitle()
    {
        SkipButton.SetActive(false);
        dialogPanel.SetActive(false);

        conversationLeftPanel.SetActive(false);
        conversationRightPanel.SetActive(false);
        conversationMiddlePanel.SetActive(false);

        // hide textures
        TextureLeft.enabled = false;
        TextureLeftBehind.enabled = false;

        TextureCenter.enabled = false;
        TextureCenterMat.enabled = false;

        TextureRight.enabled = false;
        TextureRightBehind.enabled = false;


        // hide faces
        FaceLeft.enabled = false;
        FaceLeftBehind.enabled = false;

        FaceCenter.enabled = false;
        FaceRight.enabled = false;
        FaceRightBehind.enabled = false;
    
        StoryMstModel model = Singleton<DataBase>.Instance.GetModel<StoryMstModel>();
        if (model != null)
        {
            
            // Quest type 1 shows chapter and subtitle. Any other type blanks both and shows only
            // the quest name.
            if (model.questType == 1)
            {
                chapter.text = model.title;
                subChapter.text = model.subtitle;
            }
            else
            {
                chapter.text = string.Empty;
                subChapter.text = string.Empty;
            }

            storyTitle.text = model.questName;
            
            // dispose model
            Singleton<DataBase>.Instance.SetModel<StoryMstModel>(null);
        }

        // Forces the title panel and the black overlay fully opaque before they are activated, so
        // neither starts out transparent or half faded.
        FadePanelSetVisible(storyPanel);
        storyPanel.SetActive(true);

        Cam.camera.enabled = true;
        FadePanelSetVisible(blackFadeEffect);
        blackFadeEffect.SetActive(true);

        // MenuStorySerifIndex is normally 0 here, so this loads the first record of the list.
        detailModel = Singleton<DataBase>.Instance.GetModel<SerifListModel>().GetSerifDetailByIndex(MenuStorySerifIndex);
        setBackground(detailModel.backgroundImg);
        Invoke("StartFade", 2);

    }

    /// <summary>
    /// Second step of the title sequence. The black overlay tweens from opaque to clear over 1
    /// second, and the title panel fades from 1 to 0 after 0.3 s over 0.5 s. The conversation
    /// starts after 1 second. FadeEffect also turns off input, which StartConversation turns back
    /// on.
    /// </summary>
    void StartFade()
    {
        effectObject = blackFadeEffect;
        FadeEffect(true);
        FadePanel(storyPanel, 1, 0, 0.3f, 0.5f);
        Invoke("StartConversation", 1);
    }

    /// <summary>
    /// Last step of the title sequence. It swaps the title card for the dialog panel, fades the
    /// dialog in over 1 second, shows the first line and turns input back on.
    /// </summary>
    void StartConversation()
    {
        storyPanel.SetActive(false);

        FadePanel(dialogPanel, 0, 1, 0, 1);
        dialogPanel.SetActive(true);
        GoNext();
        enableUserClick();
    }

    /// <summary>
    /// Restarts the object's own TweenAlpha with the given values. An object without one is left
    /// untouched. Begin restarts the tween with the duration, and from, to and delay are set on the
    /// instance it returns. Example: FadePanel(storyPanel, 1, 0, 0.3f, 0.5f) waits 0.3 s and then
    /// fades from opaque to clear over 0.5 s.
    /// </summary>
    void FadePanel(GameObject go, float from, float to, float delay, float duration)
    {
        TweenAlpha tweenAlpha = go.GetComponent<TweenAlpha>();
        if (tweenAlpha == null)
        {
            return;
        }
        tweenAlpha.duration = duration;
        tweenAlpha = UITweener.Begin<TweenAlpha>(go.gameObject, tweenAlpha.duration);
        tweenAlpha.from = from;
        tweenAlpha.to = to;
        tweenAlpha.delay = delay;
        tweenAlpha.Play(true);
    }

    /// <summary>
    /// Same as FadePanel with a zero-length 1→1 tween, which snaps the object to fully opaque and
    /// cancels any fade left on it.
    /// </summary>
    void FadePanelSetVisible(GameObject go)
    {
        TweenAlpha tweenAlpha = go.GetComponent<TweenAlpha>();
        if (tweenAlpha == null)
        {
            return;
        }
        tweenAlpha.duration = 0;
        tweenAlpha = UITweener.Begin<TweenAlpha>(go.gameObject, tweenAlpha.duration);
        tweenAlpha.from = 1;
        tweenAlpha.to = 1;
        tweenAlpha.delay = 0;
        tweenAlpha.Play(true);
    }

    /// <summary>
    /// Limits NGUI events to the single layer Config.LAYER_NONE, so taps on conversation widgets
    /// are ignored. 1 &lt;&lt; n builds a one-layer mask; for example, layer 5 gives mask 32.
    /// </summary>
    void disableUserClick()
    {
        Debug.LogWarning("disableUserClick");
        NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
    }

    /// <summary>
    /// Lets NGUI events reach objects on Config.LAYER_TUTORIAL only. The frame and skip buttons
    /// respond only through that layer.
    /// </summary>
    void enableUserClick()
    {
        Debug.LogWarning("enableUserClick");
		NGUICamera.eventReceiverMask = 1 << Config.LAYER_TUTORIAL;
    }

	/// <summary>
	/// Handles skip in three modes. A menu story replay jumps to the section after the next
	/// breakpoint or leaves. A unit story leaves at once. Any other conversation is sent to its end
	/// routing, with a few tutorial jumps. Input and the skip collider stay off until a fade
	/// finishes or the page is enabled again.
	/// </summary>
	public void OnSkipButtonClicked()
	{
        useSkipButton = true;
        disableUserClick();

        // disable skip button
        SkipButton.GetComponent<BoxCollider>().enabled = false;
        if (MenuStoryPageController.IsShowingMenuStorySerif)
		{
            // MenuStorySerifIndex - 1 is the record on screen. A result of -1 means no breakpoint
            // follows, and the list's last index means nothing comes after the breakpoint, so both
            // leave the replay. Example: in a 20-record list with a breakpoint at index 7, the
            // replay resumes at record 8. A breakpoint at index 19 returns to the menu story page.
            int next = Singleton<DataBase>.Instance.GetModel<SerifListModel>().GetNextBreakpointIndex(MenuStorySerifIndex - 1);
            if (next == -1 || next == (Singleton<DataBase>.Instance.GetModel<SerifListModel>().serifList.Length-1))
            {
                MenuStoryPageController.IsShowingMenuStorySerif = false;
                MenuStorySerifIndex = 0;

                StopEmotion();
                StopEffect();
                Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
                Singleton<PageSwitchManager>.Instance.SwitchPage("menu_story_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuStoryPagePretask());
            }
            else
            {
                MenuStorySerifIndex = next + 1;

                StopEmotion();
                StopEffect();
                // After its decrement this becomes fade case 3: the black overlay tweens from
                // clear to opaque, and its completion runs OnFadeFinished. GoNext then draws the
                // first line of the new section underneath the overlay.
                DisplayEffect(4, 0);
                GoNext();
            }
        }
        else if (UnitDetailPageController.IsShowUnitStoryConversation)
        {
            // Unit story skips always end the replay. With no collection model, PageSettings 2
            // reopens unit detail with the boolean pretask. A set collection model uses the
            // pretask built with 0.
            UnitDetailPageController.IsShowUnitStoryConversation = false;
            MenuStorySerifIndex = 0;

            UnitSelectedModel unitSelectedModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
            if (unitSelectedModel.collectionModel == null)
            {
                StopEmotion();
                StopEffect();
                Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
                if (UnitDetailPageController.PageSettings == 2)
                {
                    Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitDetailPretask(true));
                }
                else
                {
                    Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitDetailPretask());
                }
            }
            else
            {
                StopEmotion();
                StopEffect();
                Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
                Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitDetailPretask(0));
            }
        }
        else
        {
            // Setting nextOrder to -1 makes the GoNext below take the end-of-sequence route. The
            // branches that follow only steer where that route lands.
            nextOrder = -1;
            if (TutorialManager.IsFirstBattleEnd())
            {
                // With SerifId 1, forcing currentOrder to 25 makes the end routing skip its "< 25"
                // case and match "< 26", which starts name input. A conversation already past
                // order 25 is sent to order 44 instead: on the first map GoNext loads and shows
                // that record, and on any other map GoNext moves the tutorial to the second
                // battle.
                if (currentOrder <= 25)
				{
					currentOrder = 25;	// go to affection uping story
				}
				else
				{
					nextOrder = 44;		// go to area page
				}
            }
			else if (TutorialManager.IsSecondMap() && currentOrder > 66)
			{
				// With SerifId 1 on the second map, this makes GoNext's order-97 special case
				// update the status and reload the area page.
				nextOrder = 97;
			}
            else if (TutorialManager.IsFirstPentagram())
            {
                // Jumps to order 15 and shows it instead of ending the conversation.
                currentOrder = 14;
                nextOrder = 15;
            }

            StopEmotion();
            StopEffect();
            GoNext();
        }
	}

	/// <summary>
	/// Handles a tap on the text frame. If a typewriter component is still attached, or a skip has
	/// just happened, the tap only completes the current line. Otherwise it clears emotions, moves
	/// the tutorial ppt id on by one and shows the next record. Effects are deactivated but not
	/// destroyed, and shakes are stopped first in both cases.
	/// </summary>
	public void OnFrameButtonClicked()
	{
        StopEffect(forceDestroy: false);
        StopAction();

		CustomTypewriterEffect cte = LabelContent.GetComponent<CustomTypewriterEffect>();
		if (cte != null || useSkipButton) {
			useSkipButton = false;
            // The line is rebuilt from the record, so the hero name has to be substituted again.
            // Only the speaker title, which is not rebuilt, already holds the name.
            LabelContent.text = UILabelUtility.ReplaceNewLine(detailModel.serif, "nl");
            if (userData != null && !string.IsNullOrEmpty(userData.name))
            {
                LabelTitle.text = LabelTitle.text.Replace(Daldatra.Localization.getText("text_title_hero"), userData.name);
                LabelContent.text = LabelContent.text.Replace(Daldatra.Localization.getText("text_title_hero"), userData.name);
            }
			if (cte != null) {
				Destroy (cte);
			}
		} else {
			StopEmotion();
			TutorialManager.ppt_id++;
			GoNext();
		}
	}

	/// <summary>
	/// Dims a character towards BackColor using the duration of the TweenColor already on it.
	/// Characters without a TweenColor are left alone.
	/// </summary>
	void GoBackTween(GameObject chara)
	{
		TweenColor tweenColor = chara.GetComponent<TweenColor>();
		if (tweenColor != null)
		{
			tweenColor = TweenColor.Begin(chara, tweenColor.duration, BackColor);
		}
	}

	/// <summary>
	/// The reverse of GoBackTween: tweens the character back to white over its own tween duration.
	/// </summary>
	void GoFrontTween(GameObject chara)
	{
		TweenColor tweenColor = chara.GetComponent<TweenColor>();
		if (tweenColor != null)
		{
			tweenColor = TweenColor.Begin(chara, tweenColor.duration, Color.white);
		}
	}

	/// <summary>
	/// Hides the text frame when both the speaker and the line are empty or null after
	/// substitution, so records meant only for visuals show no box.
	/// </summary>
	void TestIfMustDisplayTextBox()
	{
        if (String.IsNullOrEmpty(LabelTitle.text) && String.IsNullOrEmpty(LabelContent.text))
		{
			FrameObject.SetActive(false);
		}
		else
		{
			FrameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Shows the next record or leaves the conversation. Index mode is chosen whenever a menu or
	/// unit story replay flag is set. Otherwise order mode runs while nextOrder is not -1, and any
	/// other case ends the sequence. A title-card run also fades in the three character panels at
	/// the end.
	/// </summary>
	void GoNext()
	{
		Cam.camera.enabled = true;

        if (MenuStoryPageController.IsShowingMenuStorySerif || UnitDetailPageController.IsShowUnitStoryConversation)
		{
            SerifDetailModel previousModel = null;

            // At index 0 there is no previous record, so the section-end check below is skipped.
            if (MenuStorySerifIndex > 0)
            {
                previousModel = Singleton<DataBase>.Instance.GetModel<SerifListModel>().GetSerifDetailByIndex(MenuStorySerifIndex - 1);
            }

            if (previousModel != null)
            {
                // When the previous record ended a section (serifGoto -1) and no fade has started
                // yet, this starts the black fade and returns without showing anything. FadeEffect
                // sets previousEffectWasFade, so the next GoNext after the fade passes this check
                // and shows the new section.
                if (previousModel.serifGoto == -1 && MenuStorySerifIndex != 0 && !previousEffectWasFade)
                {
                    StopEmotion();
                    StopEffect();
                    DisplayEffect(4, 0);
                    
                    return;
                }
            }

            // Stops the icon's scale tween and resets its scale. Only the typewriter's completion
            // callback enables the tween again, so with typing off the icon stays still.
            TweenScale ts = Icon.GetComponent<TweenScale>();
            ts.enabled = false;
            Icon.transform.localScale = Vector3.one;

            detailModel = Singleton<DataBase>.Instance.GetModel<SerifListModel>().GetSerifDetailByIndex(MenuStorySerifIndex);
            // A null record means the replay has run past the end of the list. Menu replays return
            // with LoadType.Normal here, while the skip handler uses Clean. Unit replays choose
            // the same pretasks as the skip handler.
            if (detailModel == null)
            {
                if (MenuStoryPageController.IsShowingMenuStorySerif)
                {
                    MenuStoryPageController.IsShowingMenuStorySerif = false;
                    MenuStorySerifIndex = 0;

                    Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
                    Singleton<PageSwitchManager>.Instance.SwitchPage("menu_story_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new MenuStoryPagePretask());
                    return;
                }
                else if (UnitDetailPageController.IsShowUnitStoryConversation)
                {
                    UnitDetailPageController.IsShowUnitStoryConversation = false;
                    MenuStorySerifIndex = 0;

                    UnitSelectedModel unitSelectedModel = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
                    Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
                    if (unitSelectedModel.collectionModel == null)
                    {
                        if (UnitDetailPageController.PageSettings == 2)
                        {
                            Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitDetailPretask(true));
                        }
                        else
                        {
                            Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitDetailPretask());
                        }
                    }
                    else
                    {
                        Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitDetailPretask(0));
                    }
                    return;
                }
            }
            // Slot codes are 1 left, 2 left-behind, 3 middle (fixed inside
            // DisplayACharacterOrMaterial), 4 right and 5 right-behind. Left-side portraits are
            // mirrored. Codes 2 and 5 match no case in LaunchEmotionPrefab, so emotion actions
            // there create nothing.
            DisplayACharacter(detailModel.charaLeftStatus, detailModel.charaLeftAction, TextureLeft, FaceLeft, detailModel.charaLeftImg, detailModel.charaLeftFaceImg, true, 1);
            DisplayACharacter(detailModel.charaLeftBehindStatus, detailModel.charaLeftBehindAction, TextureLeftBehind, FaceLeftBehind, detailModel.charaLeftBehindImg, detailModel.charaLeftBehindFaceImg, true, 2);
            DisplayACharacterOrMaterial(detailModel.charaMiddleStatus, detailModel.charaMiddleAction, TextureCenter, FaceCenter, TextureCenterMat, detailModel.charaMiddleImg, detailModel.charaMiddleFaceImg, true);

            DisplayACharacter(detailModel.charaRightStatus, detailModel.charaRightAction, TextureRight, FaceRight, detailModel.charaRightImg, detailModel.charaRightFaceImg, false, 4);

            DisplayACharacter(detailModel.charaRightBehindStatus, detailModel.charaRightBehindAction, TextureRightBehind, FaceRightBehind, detailModel.charaRightBehindImg, detailModel.charaRightBehindFaceImg, false, 5);
            setBackground(detailModel.backgroundImg);

            // An effect number of 0 means none. Effects are not cleared here, so one started on an
            // earlier line stays until a stop call.
            if (detailModel.totalEffect != 0)
            {
                DisplayEffect(detailModel.totalEffect, detailModel.effectPosition);
            }

            PlayBGM(detailModel.bgm);
            
            // The voice call stops sound effects first, which ends the previous line's voice and
            // sound. The new sound effect is then started without stopping, so it plays together
            // with the new voice.
            PlayVoice(detailModel.voice, true);
            PlaySE(detailModel.se, false);

            // Removes any typewriter left from the previous line, so AddTypewriterEffect below
            // starts from the beginning of the new text.
            CustomTypewriterEffect cte = LabelContent.GetComponent<CustomTypewriterEffect>();
            if (cte != null)
            {
                Destroy(cte);
            }

            LabelTitle.text = detailModel.speaker;
            LabelContent.text = UILabelUtility.ReplaceNewLine(detailModel.serif, "nl");

            // The label stays hidden until the next frame. By then the typewriter has been
            // attached below, so its first visible frame is the typed version.
            LabelContent.enabled = false;
            Singleton<CoroutineUtility>.Instance.WaitOneFrame(() =>
            {
                LabelContent.enabled = true;
            });
            
            if (useTypewriter)
            {
                CustomTypewriterEffect.AddTypewriterEffect(LabelContent.gameObject, 40, 
                    () => {
                        ts.enabled = true;
                    });
            }

        // Replaces the localized hero placeholder with the player's name in both speaker and line.
        // It is skipped while user data is missing or the name is empty.
        if (userData != null && !string.IsNullOrEmpty(userData.name))
        {
                LabelTitle.text = LabelTitle.text.Replace(Daldatra.Localization.getText("text_title_hero"), userData.name);
                LabelContent.text = LabelContent.text.Replace(Daldatra.Localization.getText("text_title_hero"), userData.name);
            }

            // The record's font size is used as a uniform scale. For example, 2 doubles the label,
            // and 0 or a negative value gives normal size.
            if (detailModel.fontSize > 0)
            {
               LabelContent.transform.localScale = new Vector3((float)detailModel.fontSize, (float)detailModel.fontSize, (float)detailModel.fontSize);
            }
            else
            {
                LabelContent.transform.localScale = Vector3.one;
            }

            // The colour string is parsed by NGUITools.ParseColor from offset 0. An empty or null
            // value gives white.
            if (!String.IsNullOrEmpty(detailModel.color))
            {
                LabelContent.color = NGUITools.ParseColor(detailModel.color, 0);
            }
            else
            {
                LabelContent.color = Color.white;
            }

            TestIfMustDisplayTextBox();

            // Order bookkeeping continues in index mode but does not drive it. SerifId comes from
            // TutorialManager here, while order mode takes it from the record.
            currentOrder = nextOrder;

            TutorialManager.order = currentOrder;
            SerifId = TutorialManager.serif_id;
            nextOrder = detailModel.serifGoto;

            // Moves the cursor past the record just shown and clears the fade flag, so the next
            // call checks the section-end rule again.
            MenuStorySerifIndex++;
			previousEffectWasFade = false;
        }
        else if (nextOrder != -1)
        {
            if (currentOrder == 9 && SerifId == 10002)
            {
                Singleton<PageLoader>.Instance.SetPageActive("unit_detail_page", false);
            }

            // With SerifId 1, order 44 off the first map moves the tutorial to the second battle.
            // It logs an event, updates the status on the server and, once the connection
            // succeeds, reloads area_page. Nothing more is shown.
            if (SerifId == 1 && nextOrder == 44 && !TutorialManager.IsFirstMap())
            {
                StopEffect(forceDestroy: !previousEffectWasFade);
                FlurryManager.Instance.LogEvent("Completed Character creation");
                TutorialManager.SetTutorialStatus(
                    TutorialManager.TutorialStatus.BeforeSecondBattleStart, 
                    (APIRequestBase api) =>
                    {
                        Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
                        {
                            Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
                            Singleton<PageSwitchManager>.Instance.SwitchPage("area_page", 
                                                                             PageSwitchManager.Effect.Loading, 
                                                                             PageSwitchManager.LoadType.Clean, 
                                                                             new AreaPagePretask(1, 1, false));
                        }, PageSwitchManager.Effect.None);
                    });
                return;
            }

            // With SerifId 1, order 97 on the second map moves the tutorial to the third battle
            // and reloads area_page once the status update succeeds.
            if (SerifId == 1 && nextOrder == 97 && TutorialManager.IsSecondMap())
            {
                TutorialManager.SetTutorialStatus(
                    TutorialManager.TutorialStatus.BeforeThirdBattleStart, 
                    (APIRequestBase api) =>
                    {
                        Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
                        {
                            Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
                            Singleton<PageSwitchManager>.Instance.SwitchPage("area_page", 
                                                                             PageSwitchManager.Effect.Loading, 
                                                                             PageSwitchManager.LoadType.Clean, 
                                                                             new AreaPagePretask(1, 1, false));
                        }, PageSwitchManager.Effect.None);
                    });
                return;
            }

            // The check uses the record just shown, currentOrder, not the next one. Example: after
            // order 152, battle_page is reopened and TutorialManager.order becomes 153.
            if (SerifId == 1 && backToBattleOrdersInForthBattle.Contains(currentOrder))
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("battle_page", 
                                                                 PageSwitchManager.Effect.None, 
                                                                 PageSwitchManager.LoadType.Clean, 
                                                                 null);
                TutorialManager.order = currentOrder + 1;
                return;
            }

            // After order 153, if another order follows, this sets ppt 187, opens the overlay page
            // as an additional page and stores order 154. It also hides the object two levels
            // above this controller and tells the battle page to accept barrier clicks.
            if (SerifId == 1 && currentOrder != nextOrder && currentOrder == 153)
            {
                TutorialManager.ppt_id = 187;
                Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", 
                                                                 PageSwitchManager.Effect.None, 
                                                                 PageSwitchManager.LoadType.Additional, 
                                                                 null);
                TutorialManager.order = currentOrder + 1;
                transform.parent.parent.gameObject.SetActive(false);
                BattleMainPage battleMainPage = Singleton<PageLoader>.Instance.GetPage("battle_page") as BattleMainPage;
                if (battleMainPage != null)
                {
                    battleMainPage.NoticeEnableBarrierClick();
                }
                return;
            }

            TweenScale ts = Icon.GetComponent<TweenScale>();
            ts.enabled = false;
            Icon.transform.localScale = Vector3.one;

            // A missing order returns quietly and leaves the previous line and nextOrder
            // unchanged, so later taps try the same order again.
            detailModel = Singleton<DataBase>.Instance.GetModel<SerifListModel>().GetSerifDetailByOrder(nextOrder);
            if (detailModel == null)
            {
                return;
            }
            DisplayACharacter(detailModel.charaLeftStatus, detailModel.charaLeftAction, TextureLeft, FaceLeft, detailModel.charaLeftImg, detailModel.charaLeftFaceImg, true, 1);
            DisplayACharacter(detailModel.charaLeftBehindStatus, detailModel.charaLeftBehindAction, TextureLeftBehind, FaceLeftBehind, detailModel.charaLeftBehindImg, detailModel.charaLeftBehindFaceImg, true, 2);
            DisplayACharacterOrMaterial(detailModel.charaMiddleStatus, detailModel.charaMiddleAction, TextureCenter, FaceCenter, TextureCenterMat, detailModel.charaMiddleImg, detailModel.charaMiddleFaceImg, true);

            DisplayACharacter(detailModel.charaRightStatus, detailModel.charaRightAction, TextureRight, FaceRight, detailModel.charaRightImg, detailModel.charaRightFaceImg, false, 4);

            DisplayACharacter(detailModel.charaRightBehindStatus, detailModel.charaRightBehindAction, TextureRightBehind, FaceRightBehind, detailModel.charaRightBehindImg, detailModel.charaRightBehindFaceImg, false, 5);
            setBackground(detailModel.backgroundImg);

            if (detailModel.totalEffect != 0)
            {
                DisplayEffect(detailModel.totalEffect, detailModel.effectPosition);
            }

            PlayBGM(detailModel.bgm);

            PlayVoice(detailModel.voice, true);
            PlaySE(detailModel.se, false);

            CustomTypewriterEffect cte = LabelContent.GetComponent<CustomTypewriterEffect>();
            if (cte != null)
            {
                Destroy(cte);
            }

            LabelTitle.text = detailModel.speaker;
            LabelContent.text = UILabelUtility.ReplaceNewLine(detailModel.serif, "nl");

            // In order mode the label is hidden before the name substitution and font and colour
            // set-up, and shown again one frame later.
            LabelContent.enabled = false;

            if (userData != null && !string.IsNullOrEmpty(userData.name))
            {
                LabelTitle.text = LabelTitle.text.Replace(Daldatra.Localization.getText("text_title_hero"), userData.name);
                LabelContent.text = LabelContent.text.Replace(Daldatra.Localization.getText("text_title_hero"), userData.name);
            }

            Debug.Log("detailModel.fontSize " + detailModel.fontSize);
            if (detailModel.fontSize > 0)
            {
                LabelContent.transform.localScale = new Vector3((float)detailModel.fontSize, (float)detailModel.fontSize, (float)detailModel.fontSize);
            }
            else
            {
                LabelContent.transform.localScale = Vector3.one;
            }

            if (!String.IsNullOrEmpty(detailModel.color))
            {
                LabelContent.color = NGUITools.ParseColor(detailModel.color, 0);
            }
            else
            {
                LabelContent.color = Color.white;
            }

            Singleton<CoroutineUtility>.Instance.WaitOneFrame(() =>
            {
                LabelContent.enabled = true;
            });

            if (useTypewriter)
            {
                CustomTypewriterEffect.AddTypewriterEffect(LabelContent.gameObject, 40, 
                    () => {
                        ts.enabled = true;
                    });
            }

            TestIfMustDisplayTextBox();

            currentOrder = nextOrder;

            TutorialManager.order = currentOrder;
            // Order mode takes the serif id from the record itself, so later routing uses the list
            // the record came from.
            SerifId = detailModel.serifId;
            nextOrder = detailModel.serifGoto;
        }
        else
        {
            // End of sequence: from here the page is left or handed over. The effect is destroyed
            // unless the last effect was a fade.
            StopEffect(forceDestroy: !previousEffectWasFade);

            BattleSelectedModel bsm = BattleSelectedModel.Get();
            // Outside the tutorial, serif 10030 updates the status and opens area_page at field 2,
            // world 0, with input off while it waits.
            if (TutorialManager.inTutorial == false && SerifId == 10030)
            {
                disableUserClick();
                TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step62_64BattleStart,
                    (APIRequestBase api) =>
                    {
                        Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
                        {
                            bsm = BattleSelectedModel.Get();
                            bsm.fieldId = 2;
                            bsm.worldId = 0;
                            Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
                            Singleton<PageSwitchManager>.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new AreaPagePretask(2, 0, false));
                        }, PageSwitchManager.Effect.None);
                    });
                return;
            }
            else if (TutorialManager.inTutorial == false || SerifId > 10032)
            {
                Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
                if (bsm.conversationState == BattleSelectedModel.ConversationState.Before)
                {
                    PageSwitchUtility.GotoBattleScene();
                }
                else
                {
                    PageSwitchUtility.ReturnFromBattleScene();
                }
                return;
            }
            else
			{
				// tutorial special route
				bsm.fieldId = 1;
				bsm.worldId = 1;
				if (SerifId == 1 && currentOrder < 25)
				{
                    FlurryManager.Instance.LogEvent("Completed intro movie");
					// Status updates are asynchronous. The callback receives the request, and the
					// page switch runs only in the connection's success callback, so the page
					// stays up until the server replies.
					TutorialManager.SetTutorialStatus(
						TutorialManager.TutorialStatus.FirstBattleStart, 
						(APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								Singleton<PageSwitchManager>.Instance.SwitchScene("battle_scene", 
								                                                  "battle_page", 
								                                                  PageSwitchManager.Effect.Loading, 
								                                                  new BattleTutorialPreTask(90001));
							}, PageSwitchManager.Effect.None);
						});
				}
				else if (SerifId == 1 && currentOrder < 26)
				{
                    disableUserClick();
                    FlurryManager.Instance.LogEvent("Completed 1st Battle tutorial");
                    Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.NameInputStart, 
                        (APIRequestBase api) =>
                        { 
                            Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
                            {
                                Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_story_page", 
									                                             PageSwitchManager.Effect.Loading, 
									                                             PageSwitchManager.LoadType.Clean,
                                                                                 new TutorialCommonPretask(4));
                            }, PageSwitchManager.Effect.None);
                        });
				}
				else if (SerifId == 1 && currentOrder < 45)
				{
					// Orders 26 to 44 only hide the page, store order 45 and turn the area page
					// camera back on. No page switch happens, since the area page is already
					// loaded.
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					TutorialManager.order = 45;	// go to area page
					GameObject areaPage = GameObject.Find("AreaPageController");
					if (areaPage != null)
					{
						areaPage.GetComponent<AreaPageController>().SetMainCameraEnable(true);
					}
				}
				else if (SerifId == 1 && currentOrder < 63)
				{
                    FlurryManager.Instance.LogEvent("Completed 1st map movement");
                    Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					TutorialManager.SetTutorialStatus(
						TutorialManager.TutorialStatus.SecondBattleStart, 
						(APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageSwitchManager>.Instance.SwitchScene("battle_scene", 
								                                                  "battle_page", 
								                                                  PageSwitchManager.Effect.Loading, 
								                                                  new BattleTutorialPreTask(90002));
							}, PageSwitchManager.Effect.None);
						});
				}
				else if (SerifId == 1 && currentOrder < 67)
				{
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					TutorialManager.order = 67;	// go to area page
					GameObject areaPage = GameObject.Find("AreaPageController");
					if (areaPage != null)
					{
						areaPage.GetComponent<AreaPageController>().SetMainCameraEnable(true);
					}
				}
				else if (SerifId == 1 && currentOrder < 101)
				{
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					TutorialManager.order = 101;	// go to area page
					GameObject areaPage = GameObject.Find("AreaPageController");
					if (areaPage != null)
					{
						areaPage.GetComponent<AreaPageController>().SetMainCameraEnable(true);
					}
				}
				else if (SerifId == 1 && currentOrder < 127)
				{
					// Orders 67 to 100 fall into the "< 101" case above. Orders 101 to 126 start
					// the third battle with quest 90003, step 1, and store order 127 after the
					// server confirms.
					TutorialManager.SetTutorialStatus(
						TutorialManager.TutorialStatus.ThirdBattleStart, 
						(APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								bsm.questId = 90003;
								bsm.questStepId = 1;
								TutorialManager.order = 127;
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								Singleton<PageSwitchManager>.Instance.SwitchScene("battle_scene", 
								                                                  "battle_page", 
								                                                  PageSwitchManager.Effect.Loading, 
								                                                  new BattleTutorialPreTask(90003));
							}, PageSwitchManager.Effect.None);
						});
				}
				else if (SerifId == 1 && currentOrder < 142)
				{
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					TutorialManager.order = 142;	// go to area page
					GameObject areaPage = GameObject.Find("AreaPageController");
					if (areaPage != null)
					{
						areaPage.GetComponent<AreaPageController>().SetMainCameraEnable(true);
					}
				}
				else if (SerifId == 1 && currentOrder < 148)
				{
					// Orders 142 to 147 start the fourth battle with quest 90004, step 1, and
					// store order 148 after the server confirms.
					TutorialManager.SetTutorialStatus(
						TutorialManager.TutorialStatus.FourthBattleStart, 
						(APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								TutorialManager.order = 148;
								bsm.questId = 90004;
								bsm.questStepId = 1;
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								Singleton<PageSwitchManager>.Instance.SwitchScene("battle_scene", 
								                                                  "battle_page", 
								                                                  PageSwitchManager.Effect.Loading, 
								                                                  new BattleTutorialPreTask(90004));
							}, PageSwitchManager.Effect.None);
						});
				}
				else if (SerifId == 1 && currentOrder < 170)
				{
                    // Orders 148 to 169 update the status and then ask the area page already
                    // loaded to open its first summon menu.
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.FirstNormalSummonStart, 
                        (APIRequestBase api) =>
                        {
                            Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
                            {
                                Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
                                AreaPageController areaPageController = GameObject.FindObjectOfType<AreaPageController>();
                                if (areaPageController != null)
                                {
                                    areaPageController.ShowFirstSummonMenu();
                                }
                            }, PageSwitchManager.Effect.None);
                        });
				}
				else if (SerifId == 1 && currentOrder < 172)
				{
                    // Orders 170 and 171 set ppt 208 and open the overlay page with a summon
                    // pretask, then re-enable the summon page camera.
                    TutorialManager.ppt_id = 208;
                    Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
                    Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", 
                                                                     PageSwitchManager.Effect.None, 
                                                                     PageSwitchManager.LoadType.Additional, 
                                                                     new SummonTopPagePretask(null, true));
                    SummonTopPageController summonTopPageController = GameObject.FindObjectOfType<SummonTopPageController>();
                    if (summonTopPageController != null)
                    {
                        summonTopPageController.EnableCamera();
                    }
				}
				else if (SerifId == 1 && currentOrder < 173)
				{
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					// Order 172 sets tutorial step 15 and order 173 directly, then reloads
					// area_page with no server update.
					TutorialManager.step = 15;
					TutorialManager.order = 173;
					Singleton<PageSwitchManager>.Instance.SwitchPage("area_page", 
					                                                 PageSwitchManager.Effect.Loading, 
					                                                 PageSwitchManager.LoadType.Clean, 
					                                                 new AreaPagePretask(1, 1, false));
				}
				else if (SerifId == 1 && currentOrder < 174)
				{
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					GameObject areaPageController = GameObject.Find("AreaPageController");
					if (areaPageController != null)
					{
						areaPageController.GetComponent<AreaPageController>().SetMainCameraEnable(true);
					}
					TutorialManager.order = 174;
				}
				else if (SerifId == 1 && currentOrder < 175)
				{
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					GameObject areaPageController = GameObject.Find("AreaPageController");
					if (areaPageController != null)
					{
						areaPageController.GetComponent<AreaPageController>().SetMainCameraEnable(true);
					}
					TutorialManager.order = 175;
				}
				else if (SerifId == 1 && currentOrder < 178)
				{
					// These order cases only hide the page, store the next order and ppt, and
					// re-enable the camera of a page already loaded.
					TutorialManager.order = 178;
					TutorialManager.ppt_id = 222;
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					FriendSelectPageController friendSelectPageController = GameObject.FindObjectOfType<FriendSelectPageController>();
					if (friendSelectPageController != null)
					{
						friendSelectPageController.EnableCamera();
					}
				}
				else if (SerifId == 1 && currentOrder < 180)
				{
					TutorialManager.order = 180;
					TutorialManager.ppt_id = 225;
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", 
					                                                 PageSwitchManager.Effect.None, 
					                                                 PageSwitchManager.LoadType.Additional);
					
					// Stores 180 and then increments it, so the saved order is 181.
					TutorialManager.order++;
				}
				else if (SerifId == 1 && currentOrder < 183)
				{
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					// The overlay page opens 1 second after the conversation page is hidden, while
					// the stored order is set to 183 right away.
					Singleton<CoroutineUtility>.Instance.WaitAndExecute(1f, () =>
					{
						Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", 
						                                                 PageSwitchManager.Effect.None, 
						                                                 PageSwitchManager.LoadType.Additional);
					});
					TutorialManager.order = 183;
				}
				else if (SerifId == 1 && currentOrder < 186)
				{
					TutorialManager.order = 186;
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					GameObject areaPage = GameObject.Find("AreaPageController");
					if (areaPage != null)
					{
						areaPage.GetComponent<AreaPageController>().SetMainCameraEnable(true);
					}
				}
				else if (SerifId == 1 && currentOrder < 194)
				{
					// Orders 186 to 193 set ppt 245 through SetTutorialPptId and open the overlay
					// page. Order 194 does the same with ppt 247.
					TutorialManager.SetTutorialPptId(245);
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", 
					                                                 PageSwitchManager.Effect.None, 
					                                                 PageSwitchManager.LoadType.Additional);
				}
				else if (SerifId == 1 && currentOrder < 195)
				{
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					TutorialManager.SetTutorialPptId(247);
					Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", 
					                                                 PageSwitchManager.Effect.None, 
					                                                 PageSwitchManager.LoadType.Additional);
				}
                else if (SerifId == 1 && currentOrder < 199)
                {
                    Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
                    // Orders 195 to 198 move the tutorial to the second quest and reopen
                    // area_page. A SerifId of 1 with order 199 or higher matches no case and falls
                    // through to the home-page fallback at the end.
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.SecondQuestStart, 
                        (APIRequestBase api) =>
                        { 
                            Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
                            {
                                Singleton<PageSwitchManager>.Instance.SwitchPage("area_page", 
                                                                                 PageSwitchManager.Effect.Loading, 
                                                                                 PageSwitchManager.LoadType.Normal, 
                                                                                 new AreaPagePretask(1, 1, false));
                            }, PageSwitchManager.Effect.None);
                        });
                }

                //------------- Last Step -------------

                else if (SerifId == 10001)
				{
					// From here each branch is chosen by serif id alone. The odd ids 10001 to
					// 10031 each set their battle-start status and enter the battle after the
					// server confirms. The even ids 10004 to 10028 set a battle-end status and
					// return to main_scene's quest selection.
					TutorialManager.SetTutorialStatus(
						TutorialManager.TutorialStatus.SecondQuestStart, 
						(APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								PageSwitchUtility.GotoBattleScene();
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10003)
                {
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step22_23BattleStart, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								PageSwitchUtility.GotoBattleScene();
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10005)
                {
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step24_26BattleStart, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								PageSwitchUtility.GotoBattleScene();
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10007)
                {
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step27_29BattleStart, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								PageSwitchUtility.GotoBattleScene();
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10009)
                {
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step30_32BattleStart, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								PageSwitchUtility.GotoBattleScene();
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10011)
                {
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step33_34BattleStart, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								PageSwitchUtility.GotoBattleScene();
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10013)
                {
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step35_37BattleStart, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								PageSwitchUtility.GotoBattleScene();
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10015)
                {
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step38_40BattleStart, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								PageSwitchUtility.GotoBattleScene();
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10017)
                {
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step42_44BattleStart, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								PageSwitchUtility.GotoBattleScene();
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10019)
                {
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step45_47BattleStart, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								PageSwitchUtility.GotoBattleScene();
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10021)
                {
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step48_50BattleStart, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								PageSwitchUtility.GotoBattleScene();
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10023)
                {
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step51_52BattleStart, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								PageSwitchUtility.GotoBattleScene();
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10025)
                {
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step53_55BattleStart, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								PageSwitchUtility.GotoBattleScene();
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10027)
                {
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step56_58BattleStart, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								PageSwitchUtility.GotoBattleScene();
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10029)
                {
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step59_61BattleStart, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								PageSwitchUtility.GotoBattleScene();
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10031)
                {
                    FlurryManager.Instance.LogEvent("Reach last step of Chapter 1");
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step62_64BattleStart, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								PageSwitchUtility.GotoBattleScene();
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10002)
                {
                    disableUserClick();
                    // Serif 10002 before order 8 starts the first evolution on area_page. Later
                    // orders release the first map and open quest selection for area 4 with
                    // showingPpt 300.
                    if (currentOrder < 8)
					{
	                    TutorialManager.SetTutorialStatus(
	                        TutorialManager.TutorialStatus.FirstEvolutionStart, 
	                        (APIRequestBase api) =>
	                        { 
	                            Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
	                            {
									Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
									Singleton<PageSwitchManager>.Instance.SwitchPage("area_page", 
									                                                 PageSwitchManager.Effect.Loading, 
									                                                 PageSwitchManager.LoadType.Clean, 
									                                                 new AreaPagePretask(1, 1, false));
	                            }, PageSwitchManager.Effect.None);
	                        });
					}
					else
					{
                        TutorialManager.SetTutorialStatus(
                            TutorialManager.TutorialStatus.ReleaseFirstMapStart, 
                            (APIRequestBase api) =>
                            {
                                Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
                                {
                                    Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
                                    TutorialManager.showingPpt = 300;
									Singleton<PageSwitchManager>.Instance.SwitchPage("quest_selection_page", 
									                                                 PageSwitchManager.Effect.Loading, 
									                                                 PageSwitchManager.LoadType.Clean, 
                                                 new QuestSelectionPagePretask(4, false, 0));
                                }, PageSwitchManager.Effect.None);
                            });
					}
                }
                else if (SerifId == 10004)
                {
                    disableUserClick();
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.ReleaseFirstMapEnd, 
                        (APIRequestBase api) =>
                        { 
                            Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
                            {
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								// The proxy runs a quest-selection pretask built from the selected
								// battle's area and quest and a home-page pretask, and main_scene
								// opens on quest_selection_page.
								var proxy = new CommonPretaskProxy();
								var bs = BattleSelectedModel.Get();
								proxy.AddPreTask(new QuestSelectionPagePretask(bs.areaId, true, bs.questId));
								proxy.AddPreTask(new HomePagePretask(true));
								Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", 
								                                                  "quest_selection_page", 
								                                                  PageSwitchManager.Effect.Loading, 
								                                                  proxy);
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10006)
                {
                    disableUserClick();
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step24_26BattleEnd, 
                        (APIRequestBase api) =>
                        { 
                            Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
                            {
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								var proxy = new CommonPretaskProxy();
								var bs = BattleSelectedModel.Get();
								proxy.AddPreTask(new QuestSelectionPagePretask(bs.areaId, true, bs.questId));
								proxy.AddPreTask(new HomePagePretask(true));
								Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", 
								                                                  "quest_selection_page", 
								                                                  PageSwitchManager.Effect.Loading, 
								                                                  proxy);
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10008)
                {
                    disableUserClick();
					// Unlike the other even ids, 10008 hides the page before the status request
					// rather than after it succeeds.
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step27_29BattleEnd, 
                        (APIRequestBase api) =>
                        { 
                            Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
                            {
								var proxy = new CommonPretaskProxy();
								var bs = BattleSelectedModel.Get();
								proxy.AddPreTask(new QuestSelectionPagePretask(bs.areaId, true, bs.questId));
								proxy.AddPreTask(new HomePagePretask(true));
								Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", 
								                                                  "quest_selection_page", 
								                                                  PageSwitchManager.Effect.Loading, 
								                                                  proxy);
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10010)
                {
                    disableUserClick();
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step30_32BattleEnd, 
                        (APIRequestBase api) =>
                        { 
                            Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
                            {
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								var proxy = new CommonPretaskProxy();
								var bs = BattleSelectedModel.Get();
								proxy.AddPreTask(new QuestSelectionPagePretask(bs.areaId, true, bs.questId));
								proxy.AddPreTask(new HomePagePretask(true));
								Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", 
								                                                  "quest_selection_page", 
								                                                  PageSwitchManager.Effect.Loading, 
								                                                  proxy);
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10012)
                {
                    disableUserClick();
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step33_34BattleEnd, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								var proxy = new CommonPretaskProxy();
								var bs = BattleSelectedModel.Get();
								proxy.AddPreTask(new QuestSelectionPagePretask(bs.areaId, true, bs.questId));
								proxy.AddPreTask(new HomePagePretask(true));
								Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", 
								                                                  "quest_selection_page", 
								                                                  PageSwitchManager.Effect.Loading, 
								                                                  proxy);
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10014)
                {
                    disableUserClick();
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step35_37BattleEnd, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								var proxy = new CommonPretaskProxy();
								var bs = BattleSelectedModel.Get();
								proxy.AddPreTask(new QuestSelectionPagePretask(bs.areaId, true, bs.questId));
								proxy.AddPreTask(new HomePagePretask(true));
								Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", 
								                                                  "quest_selection_page", 
								                                                  PageSwitchManager.Effect.Loading, 
								                                                  proxy);
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10016)
                {
                    disableUserClick();
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step38_40BattleEnd, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								var proxy = new CommonPretaskProxy();
								var bs = BattleSelectedModel.Get();
								proxy.AddPreTask(new QuestSelectionPagePretask(bs.areaId, true, bs.questId));
								proxy.AddPreTask(new HomePagePretask(true));
								Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", 
								                                                  "quest_selection_page", 
								                                                  PageSwitchManager.Effect.Loading, 
								                                                  proxy);
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10018)
                {
                    disableUserClick();
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step42_44BattleEnd, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								var proxy = new CommonPretaskProxy();
								var bs = BattleSelectedModel.Get();
								proxy.AddPreTask(new QuestSelectionPagePretask(bs.areaId, true, bs.questId));
								proxy.AddPreTask(new HomePagePretask(true));
								Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", 
								                                                  "quest_selection_page", 
								                                                  PageSwitchManager.Effect.Loading, 
								                                                  proxy);
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10020)
                {
                    disableUserClick();
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step45_47BattleEnd, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								var proxy = new CommonPretaskProxy();
								var bs = BattleSelectedModel.Get();
								proxy.AddPreTask(new QuestSelectionPagePretask(bs.areaId, true, bs.questId));
								proxy.AddPreTask(new HomePagePretask(true));
								Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", 
								                                                  "quest_selection_page", 
								                                                  PageSwitchManager.Effect.Loading, 
								                                                  proxy);
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10022)
                {
                    disableUserClick();
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step48_50BattleEnd, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								var proxy = new CommonPretaskProxy();
								var bs = BattleSelectedModel.Get();
								proxy.AddPreTask(new QuestSelectionPagePretask(bs.areaId, true, bs.questId));
								proxy.AddPreTask(new HomePagePretask(true));
								Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", 
								                                                  "quest_selection_page", 
								                                                  PageSwitchManager.Effect.Loading, 
								                                                  proxy);
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10024)
                {
                    disableUserClick();
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step51_52BattleEnd, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								var proxy = new CommonPretaskProxy();
								var bs = BattleSelectedModel.Get();
								proxy.AddPreTask(new QuestSelectionPagePretask(bs.areaId, true, bs.questId));
								proxy.AddPreTask(new HomePagePretask(true));
								Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", 
								                                                  "quest_selection_page", 
								                                                  PageSwitchManager.Effect.Loading, 
								                                                  proxy);
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10026)
                {
                    disableUserClick();
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step53_55BattleEnd, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								var proxy = new CommonPretaskProxy();
								var bs = BattleSelectedModel.Get();
								proxy.AddPreTask(new QuestSelectionPagePretask(bs.areaId, true, bs.questId));
								proxy.AddPreTask(new HomePagePretask(true));
								Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", 
								                                                  "quest_selection_page", 
								                                                  PageSwitchManager.Effect.Loading, 
								                                                  proxy);
                            }, PageSwitchManager.Effect.None);
                        });
                }
                else if (SerifId == 10028)
                {
                    disableUserClick();
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.Step56_58BattleEnd, 
                        (APIRequestBase api) =>
						{
							Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
							{
								Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
								var proxy = new CommonPretaskProxy();
								var bs = BattleSelectedModel.Get();
								proxy.AddPreTask(new QuestSelectionPagePretask(bs.areaId, true, bs.questId));
								proxy.AddPreTask(new HomePagePretask(true));
								Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", 
								                                                  "quest_selection_page", 
								                                                  PageSwitchManager.Effect.Loading, 
								                                                  proxy);
                            }, PageSwitchManager.Effect.None);
                        });
                }
				else if (SerifId == 10030)
				{
					disableUserClick();
					TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step62_64BattleStart, 
					                                  (APIRequestBase api) =>
					                                  {
						Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
						                                                           {
							bsm = BattleSelectedModel.Get();
							bsm.fieldId = 2;
							bsm.worldId = 0;
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							Singleton<PageSwitchManager>.Instance.SwitchPage("area_page", 
							                                                 PageSwitchManager.Effect.Loading,
							                                                 PageSwitchManager.LoadType.Normal,
							                                                 new AreaPagePretask(2, 0, false));
						}, PageSwitchManager.Effect.None);
					});
				}
                else if (SerifId == 10032)
                {
                    disableUserClick();
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
                    // Serif 10032 ends the tutorial's last step. It logs an event, hides the page
                    // and opens home_page after the server confirms.
                    FlurryManager.Instance.LogEvent("LastStepEnd");
                    TutorialManager.SetTutorialStatus(
                        TutorialManager.TutorialStatus.LastStepEnd, 
                        (APIRequestBase api) =>
                        { 
                            Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
                            {
								Singleton<PageSwitchManager>.Instance.SwitchPage("home_page", 
								                                                 PageSwitchManager.Effect.Loading, 
								                                                 PageSwitchManager.LoadType.Clean,
                                                                                 new HomePagePretask(true));
                            }, PageSwitchManager.Effect.None);
                        });
                }
				else
				{
                    // Any other tutorial serif id goes straight to home_page with no status update
                    // and without hiding this page first.
                    disableUserClick();
					Singleton<PageSwitchManager>.Instance.SwitchPage("home_page", 
					                                                 PageSwitchManager.Effect.Loading, 
					                                                 PageSwitchManager.LoadType.Clean,
                                                                     new HomePagePretask(true));
				}
			}
        }

        // Runs only after the first GoNext of a title-card conversation, and only if none of the
        // branches above returned early. It fades the three character panels in over 1 second and
        // brings back the skip button when skipping is allowed.
        if (showStory)
        {
            showStory = false;
            FadePanel(conversationLeftPanel, 0, 1, 0, 1);
            conversationLeftPanel.SetActive(true);

            FadePanel(conversationMiddlePanel, 0, 1, 0, 1);
            conversationMiddlePanel.SetActive(true);

            FadePanel(conversationRightPanel, 0, 1, 0, 1);
            conversationRightPanel.SetActive(true);
            if (mustShowSkipButton)
            {
                SkipButton.SetActive(true);
            }
        }
	}

	/// <summary>
	/// "no image" hides both backgrounds and "transparent" shows only the transparent one. Any
	/// other name loads detailModel.backgroundImg as a .jpg from the background folder, so
	/// detailModel must already be the record being shown. If the load fails, both backgrounds stay
	/// hidden.
	/// </summary>
	void setBackground(string bgImage)
	{
        if (String.Equals(bgImage, "no image"))
        {
            TransparentTextureBG.gameObject.SetActive(false);
            TextureBG.gameObject.SetActive(false);
            return;
        }
        if (String.Equals(bgImage, "transparent"))
        {
            TextureBG.gameObject.SetActive(false);
            TransparentTextureBG.gameObject.SetActive(true);
            return;
        }
        TransparentTextureBG.gameObject.SetActive(false);

        Texture2D texture = LoadBackgroundTexture(detailModel.backgroundImg);

		if (texture == null)
		{
            TextureBG.gameObject.SetActive(false);
			Debug.LogWarning("setBackground Texture not found " + TextureBG);
			return;
		}

        TextureBG.gameObject.SetActive(true);

        TextureBG.mainTexture = texture;
	}

	/// <summary>
	/// Middle-slot version of DisplayACharacter that can also show item images. A status of 0 hides
	/// the body, face and item textures. The image name's prefix picks the texture folder, and item
	/// images are shown at their pixel size in TextureCharacterMat, with no face, rotation or
	/// action.
	/// </summary>
	void DisplayACharacterOrMaterial(int status, int action, UITexture TextureCharacter, UITexture FaceCharacter, UITexture TextureCharacterMat, string characterImg, string faceImg, bool rotate)
	{
		if (status != 0)
		{
            Texture2D texture;
            if (characterImg.StartsWith("materia_"))
            {
                //have to remove materia_ prefix to find asset

                int index = characterImg.IndexOf("_");
                texture = LoadMateriaTexture(characterImg.Substring(index + 1));
                
				// On a failed load only the character texture is turned off. The item texture
				// keeps whatever state it had.
				if (texture == null)
				{
					TextureCharacter.enabled = false;
					Debug.LogWarning("DisplayACharacter Texture not found " + characterImg);
					return;
				}

				TextureCharacterMat.mainTexture = texture;
				TextureCharacterMat.width = texture.width;
				TextureCharacterMat.height = texture.height;
				TextureCharacterMat.enabled = true;
				TextureCharacter.enabled = false;
            }
            else if (characterImg.StartsWith("evolutionmaterial_"))
            {
                //have to remove evolutionmaterial_ prefix to find asset

                int index = characterImg.IndexOf("_");
                Debug.Log("DisplayACharacter " + characterImg.Substring(index+1));
                texture = LoadEvolutionMaterialTexture(characterImg.Substring(index + 1));

                if (texture == null)
                {
                    TextureCharacter.enabled = false;
                    Debug.LogWarning("DisplayACharacter Texture not found " + characterImg);
                    return;
                }

                TextureCharacterMat.mainTexture = texture;
                TextureCharacterMat.width = texture.width;
                TextureCharacterMat.height = texture.height;
                TextureCharacterMat.enabled = true;
                TextureCharacter.enabled = false;
            }
            else if (characterImg.StartsWith("pentagram_"))
            {
                //have to remove pentagram_ prefix to find asset

                int index = characterImg.IndexOf("_");
                Debug.Log("DisplayACharacter " + characterImg.Substring(index + 1));
                texture = LoadPentagramTexture(characterImg.Substring(index + 1));

                if (texture == null)
                {
                    TextureCharacter.enabled = false;
                    Debug.LogWarning("DisplayACharacter Texture not found " + characterImg);
                    return;
                }

                TextureCharacterMat.mainTexture = texture;
                TextureCharacterMat.width = texture.width;
                TextureCharacterMat.height = texture.height;
                TextureCharacterMat.enabled = true;
                TextureCharacter.enabled = false;
            }
            else
            {
                texture = LoadCharacterTexture(characterImg);

                if (texture == null)
                {
                    TextureCharacter.enabled = false;
                    Debug.LogWarning("DisplayACharacter Texture not found " + characterImg);
                    return;
                }

                TextureCharacterMat.enabled = false;

                // Status 1 tweens the portrait to white. Any other non-zero status dims it towards
                // BackColor.
                setCharacterLight(TextureCharacter.gameObject, status == 1 ? true : false);

                TextureCharacter.mainTexture = texture;

                TextureCharacter.enabled = true;

                texture = LoadCharacterFace(faceImg);
                if (texture == null)
                {
                    FaceCharacter.enabled = false;
                }
                else
                {
                    FaceCharacter.mainTexture = texture;
                    // The wrap mode is set on the face texture object itself, not on the widget.
                    FaceCharacter.mainTexture.wrapMode = TextureWrapMode.Clamp;
                    FaceCharacter.enabled = true;
                }

                if (rotate)
                {
                    // A 180° turn around Y mirrors the portrait so left-side characters face the
                    // other way.
                    TextureCharacter.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
                else
                {
                    TextureCharacter.transform.rotation = Quaternion.Euler(0, 0, 0);
                }

                if (action != 0)
                {
                    // Actions in this slot always use character code 3, so emotions land on the
                    // middle emotion parent.
                    DoAnAction(TextureCharacter.gameObject, action, 3);
                }
            }
		}
		else
		{
			TextureCharacterMat.enabled = false;
			TextureCharacter.enabled = false;
			FaceCharacter.enabled = false;
		}
	}

    /// <summary>
    /// Action 5 shakes the portrait using the character vibration settings. Actions 7 to 10 spawn
    /// the matching emotion prefab for the slot. Any other code does nothing.
    /// </summary>
    void DoAnAction(GameObject go, int action, int characterCode)
    {
        switch (action)
        {
            case 5: // vibrate
                iTween.ShakePosition(go, new Vector3(characterVibrationCoordinate.x, characterVibrationCoordinate.y, 0.0f), characterVibrationSpeed);
                break;

            case 8: // angry face
                LaunchEmotionPrefab(angryEmotion, characterCode, 8);
                break;

            case 7: // fun
                LaunchEmotionPrefab(funEmotion, characterCode, 7);
                break;
            
            case 9: // sweat
                LaunchEmotionPrefab(sweatEmotion, characterCode, 9);
                break;

            case 10: // negative
                LaunchEmotionPrefab(negativeEmotion, characterCode, 10);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Slot codes 1, 3 and 4 map to the left, middle and right offsets. Any other code gives the
    /// zero vector.
    /// </summary>
    Vector3 GetAngryEmotionPosition(int characterCode)
    {
        switch (characterCode)
        {
            case 1:
                return LeftCharacterAngryPosition;
            case 3:
                return MiddleCharacterAngryPosition;
            case 4:
                return RightCharacterAngryPosition;
            default:
                return Vector3.zero;
        }
    }

    Vector3 GetFunEmotionPosition(int characterCode)
    {
        switch (characterCode)
        {
            case 1:
                return LeftCharacterFunPosition;
            case 3:
                return MiddleCharacterFunPosition;
            case 4:
                return RightCharacterFunPosition;
            default:
                return Vector3.zero;
        }
    }

    Vector3 GetSweatEmotionPosition(int characterCode)
    {
        switch (characterCode)
        {
            case 1:
                return LeftCharacterSweatPosition;
            case 3:
                return MiddleCharacterSweatPosition;
            case 4:
                return RightCharacterSweatPosition;
            default:
                return Vector3.zero;
        }
    }

    Vector3 GetNegativeEmotionPosition(int characterCode)
    {
        switch (characterCode)
        {
            case 1:
                return LeftCharacterNegativePosition;
            case 3:
                return MiddleCharacterNegativePosition;
            case 4:
                return RightCharacterNegativePosition;
            default:
                return Vector3.zero;
        }
    }

    /// <summary>
    /// Chooses the offset table by emotion code: 8 angry, 7 fun, 9 sweat, 10 negative. Any other
    /// code gives zero.
    /// </summary>
    Vector3 GetEmotionPosition(int characterCode, int emotionCode)
    {
        switch (emotionCode)
        {
            case 8:
                return GetAngryEmotionPosition(characterCode);
            case 7:
                return GetFunEmotionPosition(characterCode);
            case 9:
                return GetSweatEmotionPosition(characterCode);
            case 10:
                return GetNegativeEmotionPosition(characterCode);
            default:
                return Vector3.zero;
        }
    }

    #region emotion
    /// <summary>
    /// Creates the emotion prefab at the world origin, parents it under the slot's emotion parent,
    /// moves that parent to the slot's offset for this emotion and scales the instance. It returns
    /// the instance, or null for codes other than 1, 3 and 4. The reference from an earlier call in
    /// the same slot is replaced, and StopEmotion destroys only the one stored.
    /// </summary>
    GameObject LaunchEmotionPrefab(GameObject emotion, int characterCode, int emotionCode)
    {
        switch (characterCode)
        {
            case 1:
                LeftCharacterEmotion = Instantiate(emotion, Vector3.zero, Quaternion.identity) as GameObject;
                LeftCharacterEmotion.transform.parent = LeftCharacterEmotionParent.transform;
                LeftCharacterEmotionParent.transform.localPosition = GetEmotionPosition(characterCode, emotionCode);
                LeftCharacterEmotion.transform.localScale = new Vector3(
                    emotionScale,
                    emotionScale,
                    emotionScale
                );
                
                return LeftCharacterEmotion;
            case 3:
                MiddleCharacterEmotion = Instantiate(emotion, Vector3.zero, Quaternion.identity) as GameObject;
                MiddleCharacterEmotion.transform.parent = MiddleCharacterEmotionParent.transform;
                MiddleCharacterEmotionParent.transform.localPosition = GetEmotionPosition(characterCode, emotionCode);
                MiddleCharacterEmotion.transform.localScale = new Vector3(
                    emotionScale,
                    emotionScale,
                    emotionScale
                );
                return MiddleCharacterEmotion;
            case 4:
                RightCharacterEmotion = Instantiate(emotion, Vector3.zero, Quaternion.identity) as GameObject;
                RightCharacterEmotion.transform.parent = RightCharacterEmotionParent.transform;
                RightCharacterEmotionParent.transform.localPosition = GetEmotionPosition(characterCode, emotionCode);
                int facing;

                // In the right slot every emotion except fun is mirrored. With emotionScale 1,
                // angry gets scale (-1, 1, 1) and fun keeps (1, 1, 1).
                if (emotionCode == 7)
                {
                    facing = 1;
                }
                else
                {
                    facing = -1;
                }
                RightCharacterEmotion.transform.localScale = new Vector3(
                    emotionScale * facing,
                    emotionScale,
                    emotionScale
                );
                // Only the right instance is snapped onto its parent. Left and middle keep the
                // local offset that comes from parenting an object created at the world origin.
                RightCharacterEmotion.transform.localPosition = Vector3.zero;
                return RightCharacterEmotion;
            default:
                return null;
        }
    }
    #endregion emotion

	/// <summary>
	/// Sets one portrait slot from a record. A status of 0 hides body and face. A missing body
	/// texture hides the body and returns with the face unchanged. A missing face only hides the
	/// face. The code is used for emotion placement.
	/// </summary>
	void DisplayACharacter(int status, int action, UITexture TextureCharacter, UITexture FaceCharacter, string characterImg, string faceImg, bool rotate, int characterCode)
	{
		if (status != 0)
		{
            Texture2D texture = LoadCharacterTexture(characterImg);

            if (texture == null)
			{
                TextureCharacter.enabled = false;
				Debug.LogWarning("DisplayACharacter Texture not found " + characterImg);
				return;
			}

            setCharacterLight(TextureCharacter.gameObject, status == 1 ? true : false);

            TextureCharacter.mainTexture = texture;

			TextureCharacter.enabled = true;
            
            texture = LoadCharacterFace(faceImg);
            if (texture == null)
            {
                FaceCharacter.enabled = false;
            }
            else
            {
                FaceCharacter.mainTexture = texture;
                FaceCharacter.mainTexture.wrapMode = TextureWrapMode.Clamp;
                FaceCharacter.enabled = true;
            }

			if (rotate)
			{
				TextureCharacter.transform.rotation = Quaternion.Euler(0, 180, 0);
			}
			else
			{
				TextureCharacter.transform.rotation = Quaternion.Euler(0, 0, 0);
			}

            if (action != 0)
            {
                DoAnAction(TextureCharacter.gameObject, action, characterCode);
            }
		}
		else
		{
			TextureCharacter.enabled = false;
			FaceCharacter.enabled = false;
		}
	}

	/// <summary>
	/// An empty name leaves the current music playing. A name with no clip in the bgm bundle is
	/// ignored without a warning.
	/// </summary>
	void PlayBGM(string bgm)
	{
        if (!String.IsNullOrEmpty(bgm))
        {
            AudioClip clip = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", bgm, false);
            if (clip != null)
            {
                Singleton<SoundManager>.Instance.PlayBGM(clip, true, true);
            }
        }
	}

	/// <summary>
	/// Plays a clip from the story_se bundle and can first stop any sound effect playing. A missing
	/// clip only logs a warning.
	/// </summary>
	void PlaySE(string se, bool mustStop)
	{
		if (mustStop)
		{
			Singleton<SoundManager>.Instance.StopSE();
		}
		if (!String.IsNullOrEmpty(se))
		{
			AudioClip clip = AssetbundleListModel.getAssetBundle<AudioClip>("story_se", se, false);
			if (clip != null)
			{
				Singleton<SoundManager>.Instance.PlaySE(clip, 1.0f, false, false);
			}
			else
			{
				Debug.LogWarning("AudioClip " + se + " is null");
			}
		}
	}

    /// <summary>
    /// Voices go through the sound-effect player with the story_voice bundle. Stopping first ends
    /// any effect or earlier voice, which is why GoNext plays the voice before the sound effect.
    /// </summary>
    void PlayVoice(string voice, bool mustStop)
    {
        if (mustStop)
        {
			Singleton<SoundManager>.Instance.StopSE();
        }
        if (!String.IsNullOrEmpty(voice))
        {
            AudioClip clip = AssetbundleListModel.getAssetBundle<AudioClip>("story_voice", voice, false);
            if (clip != null)
            {
				Singleton<SoundManager>.Instance.PlaySE(clip, 1.0f, true, false);
            }
            else
            {
                Debug.LogWarning("AudioClip " + voice + " is null");
            }
        }
    }

	/// <summary>
	/// Tweens the portrait to white when lit, otherwise to BackColor, over the duration of its own
	/// TweenColor. Portraits without one keep their colour.
	/// </summary>
	void setCharacterLight(GameObject chara, bool light)
	{
		TweenColor tweenColor = chara.GetComponent<TweenColor>();
				
		if (tweenColor != null)
		{
			if (light)
			{
				tweenColor = TweenColor.Begin(chara, tweenColor.duration, Color.white);
			}
			else
			{
				tweenColor = TweenColor.Begin(chara, tweenColor.duration, BackColor);
			}
		}

	}

	/// <summary>
	/// After the decrement, cases 2 and 4 use the white overlay and 3 and 5 the black one. Cases 2
	/// and 3 tween from clear to opaque, while 4 and 5 tween from opaque to clear. Other values
	/// index effects: 7 shakes the background instead, but only if effects has more than seven
	/// entries, because the length check comes first. Example: a record value of 4 becomes 3, a
	/// black overlay tweening to opaque.
	/// </summary>
	void DisplayEffect(int effect, int position)
	{
        effect--;   // need to reduce one to work the same as version 2
		if (effect >= 2 && effect <=5)
		{
			switch (effect)
			{
			case 3:
				effectObject = blackFadeEffect;
				FadeEffect(currentFadeIsFadeIn = false);
				break;
			case 5:
				effectObject = blackFadeEffect;
				FadeEffect(currentFadeIsFadeIn = true);
				break;
			case 2:
				effectObject = whiteFadeEffect;
				FadeEffect(currentFadeIsFadeIn = false);
				break;
			case 4:
				effectObject = whiteFadeEffect;
				FadeEffect(currentFadeIsFadeIn = true);
				break;
			default:
				break;
			}
		}
		else
		{
			if (effect >= effects.Length)
			{
				return;
			}
			if (effect == 7)
			{
                iTween.ShakePosition(rootEffect, new Vector3(backgroundVibrationCoordinate.x, backgroundVibrationCoordinate.y, 0.0f), backgroundVibrationSpeed);
				return;
			}
			// Created at z -3 under the effect panel. Position 1 moves it to x -2.25 and position
			// 2 to x 2.25, both in world space. Any other position keeps the spawn point.
			effectObject = Instantiate(effects[effect], new Vector3(0, 0, -3), Quaternion.identity) as GameObject;
			effectObject.transform.parent = panelEffect.transform;
			switch (position)
			{
			case 1:
				effectObject.transform.position = new Vector3(-2.25f, 0, -3f);
				break;
			case 2:
				effectObject.transform.position = new Vector3(2.25f, 0, -3f);
				break;
			default:
				break;
			}
			effectObject.SetActive(true);
			previousEffectWasFade = false;
		}
	}

	/// <summary>
	/// Starts a 1-second alpha tween on effectObject, from 0 to 1 when fadein is false and from 1
	/// to 0 when it is true. Input is turned off first. Without a TweenAlpha the method returns
	/// with input still off and the fade flag unchanged.
	/// </summary>
	void FadeEffect(bool fadein)
	{
        disableUserClick();
		TweenAlpha tweenAlpha = effectObject.GetComponent<TweenAlpha>();
		if (tweenAlpha == null)
		{
			return;
		}
		tweenAlpha.duration = 1;
		tweenAlpha = UITweener.Begin<TweenAlpha>(effectObject.gameObject, tweenAlpha.duration);
		if (!fadein)
		{
			tweenAlpha.from = 0;
			tweenAlpha.to = 1;
		}
		else
		{
			tweenAlpha.from = 1;
			tweenAlpha.to = 0;
		}
		tweenAlpha.delay = 0;
		tweenAlpha.Play(true);
		effectObject.SetActive(true);

		previousEffectWasFade = true;
	}

	/// <summary>
	/// After a fade that ended opaque, and with no title card showing, this runs
	/// OnFrameButtonClicked to complete or advance the line. Input and the skip collider come back
	/// in every case except SerifId 1 with nextOrder 44, which is left locked for the transition to
	/// the second battle.
	/// </summary>
	public void OnFadeFinished()
	{
		Debug.Log("OnFadeFinished isfadein" + currentFadeIsFadeIn);
		if (!currentFadeIsFadeIn && !showStory)
		{
			OnFrameButtonClicked();
		}
		if (SerifId != 1 || nextOrder != 44)
		{
			enableUserClick();
			SkipButton.GetComponent<BoxCollider>().enabled = true;
		}
	}

    /// <summary>
    /// On success the user model is stored both in the database and locally, so later lines get the
    /// hero name. On failure only a warning is logged and userData stays null.
    /// </summary>
    void OnReceiveUserInfo(UserDataRes res)
    {
        if (res.header.IsSuccess())
        {
            Singleton<DataBase>.Instance.SetModel<UserDataModel>(res.user);
            userData = res.user;
        }
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }

    /// <summary>
    /// Stops iTween motions such as action-5 shakes on the five portrait textures and background
    /// shakes on rootEffect.
    /// </summary>
    void StopAction()
    {
        iTween.Stop(TextureLeft.gameObject);
        iTween.Stop(TextureLeftBehind.gameObject);
        iTween.Stop(TextureCenter.gameObject);
        iTween.Stop(TextureRight.gameObject);
        iTween.Stop(TextureRightBehind.gameObject);
        iTween.Stop(rootEffect);
    }

    /// <summary>
    /// Destroys the latest left, middle and right emotion instances and moves the three emotion
    /// parents back to zero, ready for the next LaunchEmotionPrefab to apply a fresh offset.
    /// </summary>
    void StopEmotion()
    {
        Destroy(LeftCharacterEmotion);
        Destroy(MiddleCharacterEmotion);
        Destroy(RightCharacterEmotion);
        RightCharacterEmotionParent.transform.localPosition =
        MiddleCharacterEmotionParent.transform.localPosition =
        LeftCharacterEmotionParent.transform.localPosition =
            Vector3.zero;
    }

    /// <summary>
    /// With forceDestroy the effect is deactivated, destroyed and the reference cleared. Without it
    /// the object is only deactivated and kept in effectObject, which is how the reused fade
    /// objects survive.
    /// </summary>
    void StopEffect(bool forceDestroy = false)
    {
        if (effectObject != null && forceDestroy == true)
        {
			effectObject.SetActive(false);
            Destroy(effectObject);
            effectObject = null;
        }
        else if (effectObject != null)
        {
			effectObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Each loader looks up a TextureListModel entry by folder and name plus extension, and returns
    /// null when there is none. Backgrounds and both material kinds use .jpg, while characters,
    /// faces and pentagrams use .png. Example: "abc" becomes "abc.jpg" in the background folder.
    /// </summary>
    private Texture2D LoadBackgroundTexture(string backgroundImg)
    {
        TextureModel model = TextureListModel.GetTextureModel("background", backgroundImg + ".jpg", true);

        if (model == null)
        {
            return null;
        }
        return model.Texture;
    }

    private Texture2D LoadCharacterTexture(string characterImg)
    {
        // Example: portrait "abc" is looked up as "abc.png" in unit/full.
        TextureModel model = TextureListModel.GetTextureModel("unit/full", characterImg + ".png", true);

        if (model == null)
        {
            return null;
        }
        return model.Texture;
    }

    private Texture2D LoadCharacterFace(string faceImg)
    {
        TextureModel model = TextureListModel.GetTextureModel("unit/face", faceImg + ".png", true);

        if (model == null)
        {
            return null;
        }
        return model.Texture;
    }

    private Texture2D LoadMateriaTexture(string materiaImg)
    {
        TextureModel model = TextureListModel.GetTextureModel("item/material", materiaImg + ".jpg", true);

        if (model == null)
        {
            return null;
        }
        return model.Texture;
    }

    private Texture2D LoadEvolutionMaterialTexture(string evolutionMaterialImg)
    {
        TextureModel model = TextureListModel.GetTextureModel("item/evolution/material", evolutionMaterialImg + ".jpg", true);

        if (model == null)
        {
            return null;
        }
        return model.Texture;
    }

    private Texture2D LoadPentagramTexture(string pentaImg)
    {
        TextureModel model = TextureListModel.GetTextureModel("item/pentagram", pentaImg + ".png", true);
        
        if (model == null)
        {
            return null;
        }
        return model.Texture;
    }
}
