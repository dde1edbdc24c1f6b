/*
 * Runs a scripted tutorial for the pentagram screen as a fixed sequence of numbered steps, each
 * showing a localized dialogue line with a typewriter effect, voice and sound effect. Next
 * advances one step counter, and its switch decides which parts are shown, which step button is
 * armed and whether taps on the dialogue frame are accepted; a tap on the frame either finishes
 * the line being typed or calls Next. At some steps the sequence waits for a step button or a
 * popup button instead, and those handlers fill the ability popup, play the following line and,
 * through OK, call Next again. The line index, the database index for voice and SE, and the AP
 * counter are shared state advanced along the way, and the last step opens the real pentagram
 * page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Daldatra;

public class TutorialPentagramController : UIControllerBase
{
    public UILabel APLabel;
    public GameObject serihuFrame;
    public UILabel labelContent;
    public GameObject partsContainer;
    /// <summary>
    /// Each step button's collider is off until its step in Next enables it, and its click handler
    /// turns it off again, so each button fires once and only at its own step.
    /// </summary>
    public GameObject Step7button;
    public GameObject Step9button;
    public GameObject Step12button;
    public GameObject Step21button;
    public GameObject PopupWindow;
    public GameObject PopupButtonYes;
    public GameObject PopupButtonNo;
    public GameObject PopupButtonOK;
    public UILabel AbilityAP;
    public UILabel AbilityCondition;
    public UILabel AbilityCondition1;
    public UILabel AbilityCondition2;
    public UILabel AbilityCondition3;
    public UILabel AbilityEffect;
    public UILabel AbilityName;
    public UILabel Msg;
    /// <summary>
    /// Placed at x 120 while the popup shows Yes and No, and at x 0 while it shows only OK.
    /// </summary>
    public GameObject PopupFinger;
    public GameObject Step3RedFrame;

    /// <summary>
    /// Its event mask is narrowed to the 2dPOPUP layer while a popup button must be pressed, and
    /// reset to Default by the OK handler.
    /// </summary>
    public UICamera NGUICamera;
    
    /// <summary>
    /// Serif record fetched for each line; only its voice and SE names are used.
    /// </summary>
    SerifDetailModel detailModel;

    /// <summary>
    /// Database index of the next serif record, starting at 14 and rising by one on every
    /// PlaySerihu call, even after serihuStep has stopped at its cap.
    /// </summary>
    int MenuStorySerifIndex = 14;
    /// <summary>
    /// Starts at -1 so the first Next call, from Start, runs case 0.
    /// </summary>
    int crntStep = -1;
    /// <summary>
    /// Index into serihu of the line on screen; -1 until the first PlaySerihu call.
    /// </summary>
    int serihuStep = -1;
    
    /// <summary>
    /// Lowered by one on each Yes press: the three Yes presses at steps 8, 16 and 21 take the label
    /// from AP:5 to AP:2.
    /// </summary>
    int APnum = 5;
    
    /// <summary>
    /// 31 lines, played strictly in order; index 26 repeats serif_cat_11. Along the full step path
    /// PlaySerihu runs 31 times, so indices 0 to 30 are each used once.
    /// </summary>
    List<string> serihu = new List<string>() {
Localization.getText( "serif_cat_1"),
Localization.getText( "serif_cat_2"),
Localization.getText( "serif_cat_3"),
Localization.getText( "serif_cat_4"),
Localization.getText( "serif_cat_5"),
Localization.getText( "serif_cat_6"),
Localization.getText( "serif_cat_7"),
Localization.getText( "serif_cat_8"),
Localization.getText( "serif_cat_9"),
Localization.getText( "serif_cat_10"),

Localization.getText( "serif_cat_11"),
Localization.getText( "serif_cat_12"),
Localization.getText( "serif_cat_13"),
Localization.getText( "serif_cat_14"),
Localization.getText( "serif_cat_15"),
Localization.getText( "serif_cat_16"),
Localization.getText( "serif_cat_17"),
Localization.getText( "serif_cat_18"),
Localization.getText( "serif_cat_19"),
Localization.getText( "serif_cat_20"),

Localization.getText( "serif_cat_21"),
Localization.getText( "serif_cat_22"),
Localization.getText( "serif_cat_23"),
Localization.getText( "serif_cat_24"),
Localization.getText( "serif_cat_25"),
Localization.getText( "serif_cat_26"),
Localization.getText( "serif_cat_11"),
Localization.getText( "serif_cat_27"),
Localization.getText( "serif_cat_28"),
Localization.getText( "serif_cat_29"),

Localization.getText( "serif_cat_30"),
    };

    void Awake()
    {
        if (PopupButtonOK != null)
        {
            RegistUIButton(PopupButtonOK, "OnPopupButtonOKClicked");
        }

        if (PopupButtonYes != null)
        {
            RegistUIButton(PopupButtonYes, "OnPopupButtonYesClicked");
        }

        // Keeps the step buttons from reacting before Next reaches their steps.
        Step7button.GetComponent<BoxCollider>().enabled = false;
        Step9button.GetComponent<BoxCollider>().enabled = false;
        Step12button.GetComponent<BoxCollider>().enabled = false;
        Step21button.GetComponent<BoxCollider>().enabled = false;

        if (serihuFrame != null)
        {
            RegistLegacyUIButton(serihuFrame, "OnSerihuBtnClicked");
        }

        // Names are comma separated and must match children of partsContainer exactly.
        changePartsDisp("BG1,Luu1",true);
        
        SetAtlasTexture(false);
    }

    void OnEnable()
    {
        SetAtlasTexture(false);
        SetLabelText(false);
    }

    // Start is called before the first frame update
    void Start()
    {
        Next();
    }

    /// <summary>
    /// The typewriter component stays on the label only while text is still being typed, so its
    /// presence picks between finishing the line and advancing.
    /// </summary>
    public void OnSerihuBtnClicked()
    {
        if (this.labelContent.GetComponent<CustomTypewriterEffect>() != null)
        {
            // Removing the effect and setting the full text shows the whole line at once without
            // moving to the next step.
            Destroy(this.labelContent.GetComponent<CustomTypewriterEffect>());
            labelContent.text = UILabelUtility.ReplaceNewLine(serihu[serihuStep], "nl");
        }
        else
        {
            Next();
        }
    }

    /// <summary>
    /// Every call moves exactly one step; steps 7, 9, 12 and 21 also turn off frame taps, so the
    /// sequence can only go on through the armed step button and its popup.
    /// </summary>
    void Next()
    {

        crntStep += 1;      

        switch (crntStep)
        {
            case 0:
                PlaySerihu();
                APLabel.text = "AP:" + APnum;
                break;

            case 1:
                PlaySerihu();
                break;

            case 2:
                PlaySerihu();
                break;

            case 3:
                PlaySerihu();
                // The red frame stays up through steps 3 and 4 and is hidden again at step 5.
                Step3RedFrame.SetActive(true);
                break;

            case 4:
                PlaySerihu();
                break;

            case 5:
                Step3RedFrame.SetActive(false);
                changePartsDisp("step5", true);
                PlaySerihu();
                break;
            case 6:
                PlaySerihu();
                break;

            case 7:
                setSerihuClick(false);
                changePartsDisp("step5", false);
                changePartsDisp("step7", true);
                PlaySerihu();
                PopupFinger.SetActive(false);
                // The handler is registered here, not in Awake, and the collider is enabled in the
                // same step.
                RegistUIButton(Step7button, "OnStep7buttonClicked");
                Step7button.GetComponent<BoxCollider>().enabled = true;
                break;

            case 8:
                // Leaves the Yes/No popup opened by the step 7 button as the only thing that can
                // be pressed.
                setStep8();
                break;

            case 9:
                setSerihuClick(false);
                changePartsDisp("step9", true);
                PlaySerihu();
                RegistUIButton(Step9button, "OnStep9buttonClicked");
                Step9button.GetComponent<BoxCollider>().enabled = true;
                break;

            case 10:
                PlaySerihu();
                break;

            case 11:
                PlaySerihu();
                // After this line the only way forward is OK on the popup opened by the step 9 or
                // step 12 button.
                setStep11();
                break;

            case 12:
                changePartsDisp("step12", true);
                setSerihuClick(false);
                PlaySerihu();
                RegistUIButton(Step12button, "OnStep12buttonClicked");
                Step12button.GetComponent<BoxCollider>().enabled = true;
                break;

            case 13:
                PlaySerihu();
                break;

            case 14:
                PlaySerihu();
                break;

            case 15:
                PlaySerihu();
                break;

            case 16:
                PlaySerihu();
                // After the line, turns the popup left open by the step 12 button into a Yes/No
                // confirmation.
                setStep16();
                break;

            case 17:
                
                break;

            case 18:
                changePartsDisp("step18", true);
                PlaySerihu();
                break;

            case 19:
                // BG3 is the background set by the step 16 Yes; it is replaced here by BG4, which
                // the step 21 Yes replaces in turn.
                changePartsDisp("BG3,Luu1,step18",false);
                changePartsDisp("step19,Luu3,BG4",true);
                PlaySerihu();
                break;

            case 20:
                PlaySerihu();
                break;

            case 21:
                setSerihuClick(false);
                changePartsDisp("step19",false);
                changePartsDisp("step21",true);
                PlaySerihu();
                RegistUIButton(Step21button, "OnStep21buttonClicked");
                Step21button.GetComponent<BoxCollider>().enabled = true;
                break;

            case 22:
                PlaySerihu();
                break;

            case 23:
                PlaySerihu();
                break;

            case 24:
                PlaySerihu();
                break;

            case 25:
                PlaySerihu();
                break;
                
            case 26:
                // Final step: the tutorial ends by loading the pentagram page afresh.
                Singleton<PageSwitchManager>.Instance.SwitchPage("pentagram_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PentagramPagePretask(), null);
                break;
        }
    }

    /// <summary>
    /// Closes the popup, gives input back to the Default layer and frame taps, then advances one
    /// step; it is the route out of steps 8, 11, 16 and 21.
    /// </summary>
    public void OnPopupButtonOKClicked()
    {
        PopupFinger.SetActive(false);
        PopupWindow.SetActive(false);

        NGUICamera.eventReceiverMask = (1 << LayerMask.NameToLayer("Default"));
        setSerihuClick(true);
        Next();
    }

    /// <summary>
    /// Turns the Yes/No popup into a result popup with only OK and points the finger at OK.
    /// </summary>
    public void OnPopupButtonYesClicked()
    {
        Msg.text = Localization.getText("msg_attribute_get");
        PopupButtonYes.SetActive(false);
        PopupButtonNo.SetActive(false);
        PopupButtonOK.SetActive(true);

        PopupFinger.transform.localPosition = new Vector3(0, -70, 0);

        // Decrements APnum in place before building the text, so the label shows the new value.
        APLabel.text = "AP:" + (APnum -= 1);

        // Only the Yes presses at steps 16 and 21 change the background; the one at step 8 does
        // not.
        if (crntStep == 16)
        {
            changePartsDisp("BG2", false);
            changePartsDisp("BG3", true);
        }
        else if (crntStep == 21)
        {
            changePartsDisp("BG4", false);
            changePartsDisp("BG5", true);
        }

        PlaySerihu();
    }

    /// <summary>
    /// Fills the shared ability popup for the step 7 ability and asks for confirmation with Yes and
    /// No.
    /// </summary>
    public void OnStep7buttonClicked()
    {
        Step7button.GetComponent<BoxCollider>().enabled = false;

        changePartsDisp("step7", false);

        AbilityAP.text = Localization.getText("text_used_ap1");
        AbilityCondition.text = Localization.getText("text_condition_fire_ability1");
        // The popup is reused across steps, so unused condition lines are cleared rather than left
        // from an earlier step.
        AbilityCondition1.text = AbilityCondition2.text = AbilityCondition3.text = string.Empty;
        AbilityEffect.text = Localization.getText("text_effect_fire_attack30");
        AbilityName.text = Localization.getText("text_ability_fire1");

        Msg.text = Localization.getText("msg_confirm_ability");

        PopupButtonYes.SetActive(true);
        PopupButtonNo.SetActive(true);
        PopupButtonOK.SetActive(false);

        PopupWindow.SetActive(true);
        PlaySerihu();
        setSerihuClick(true);
    }

    /// <summary>
    /// Fills the popup for the step 9 ability with a requirement-failed message and only OK.
    /// </summary>
    public void OnStep9buttonClicked()
    {
        Step9button.GetComponent<BoxCollider>().enabled = false;

        changePartsDisp("step9", false);

        AbilityAP.text = Localization.getText("text_used_ap1");
        AbilityCondition.text = Localization.getText("text_condition_fire_ability4");
        AbilityCondition1.text = AbilityCondition2.text = AbilityCondition3.text = string.Empty;
        AbilityEffect.text = Localization.getText("text_effect_fire_hp50");
        AbilityName.text = Localization.getText("text_ability_fire1a");

        // The platform newline is passed as the format argument so the localized message can break
        // onto a new line.
        Msg.text = string.Format(Localization.getText("msg_attribute_requirement_fail"), System.Environment.NewLine);

        PopupButtonYes.SetActive(false);
        PopupButtonNo.SetActive(false);
        PopupButtonOK.SetActive(true);

        PopupWindow.SetActive(true);
        PlaySerihu();
        setSerihuClick(true);
    }
    
    /// <summary>
    /// Same as the step 9 handler but for the step 12 ability, which lists three extra conditions.
    /// </summary>
    public void OnStep12buttonClicked()
    {
        Step12button.GetComponent<BoxCollider>().enabled = false;

        changePartsDisp("step12", false);

        AbilityAP.text = Localization.getText("text_used_ap1");
        AbilityCondition.text = Localization.getText("text_condition_fire_ability5");
        AbilityCondition1.text = Localization.getText("text_water_proficiency5");
        AbilityCondition2.text = Localization.getText("text_ability_fire1a");
        AbilityCondition3.text = Localization.getText("text_ability_water1a");
        AbilityEffect.text = Localization.getText("text_effect_paralyze_defense2");
        AbilityName.text = Localization.getText("text_ability_water1b");

        Msg.text = string.Format(Localization.getText("msg_attribute_requirement_fail"), System.Environment.NewLine);

        PopupButtonYes.SetActive(false);
        PopupButtonNo.SetActive(false);
        PopupButtonOK.SetActive(true);

        PopupWindow.SetActive(true);
        PlaySerihu();
        setSerihuClick(true);
    }

    /// <summary>
    /// Opens the confirmation popup for the step 21 ability and limits input to the popup; unlike
    /// the other step handlers it plays no line, leaving the next one to Yes.
    /// </summary>
    public void OnStep21buttonClicked()
    {
        Step21button.GetComponent<BoxCollider>().enabled = false;

        changePartsDisp("step21", false);

        AbilityAP.text = Localization.getText("text_used_ap1");
        AbilityCondition.text = Localization.getText("text_condition_fire_ability5");
        AbilityCondition1.text = Localization.getText("text_dark_proficiency5");
        AbilityCondition2.text = Localization.getText("text_ability_fire1a");
        AbilityCondition3.text = Localization.getText("text_ability_dark1a");
        AbilityEffect.text = Localization.getText("text_effect_petrify_defense2");
        AbilityName.text = Localization.getText("text_ability_dark1b");

        Msg.text = Localization.getText("msg_confirm_ability");

        PopupButtonYes.SetActive(true);
        PopupButtonNo.SetActive(true);
        PopupButtonOK.SetActive(false);

        PopupWindow.SetActive(true);

        PopupFinger.transform.localPosition = new Vector3(120, -70, 0);
        PopupFinger.SetActive(true);

        NGUICamera.eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));
        setSerihuClick(true);
    }

    /// <summary>
    /// Narrows input to the popup layer and points at Yes, so only the popup can move the tutorial
    /// on.
    /// </summary>
    void setStep8()
    {
        NGUICamera.eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));

        PopupFinger.transform.localPosition = new Vector3(120, -70, 0);
        PopupFinger.SetActive(true);
        PlaySerihu();

        setSerihuClick(false);
    }

    /// <summary>
    /// Points at OK and narrows input to the popup layer.
    /// </summary>
    void setStep11()
    {
        PopupFinger.transform.localPosition = new Vector3(0, -70, 0);
        PopupFinger.SetActive(true);

        NGUICamera.eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));
        setSerihuClick(false);
    }

    void setStep16()
    {
        setSerihuClick(false);
        changePartsDisp("BG1", false);
        changePartsDisp("BG2", true);

        Msg.text = Localization.getText("msg_confirm_ability");

        PopupButtonYes.SetActive(true);
        PopupButtonNo.SetActive(true);
        PopupButtonOK.SetActive(false);

        PopupFinger.transform.localPosition = new Vector3(120, -70, 0);
        PopupFinger.SetActive(true);
        NGUICamera.eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));
    }

    /// <summary>
    /// The dialogue frame's collider is what receives taps, so disabling it blocks
    /// OnSerihuBtnClicked.
    /// </summary>
    void setSerihuClick(bool enable)
    {
        serihuFrame.GetComponent<BoxCollider>().enabled = enable;
    }

    void changePartsDisp(string names, bool status)
    {
        // Names are not trimmed, so a space after a comma would make the child lookup fail.
        string[] strAry = names.Split(',');

        foreach (string tmpStr in strAry)
        {
            partsContainer.transform.FindChild(tmpStr).gameObject.SetActive(status);
        }
    }

    /// <summary>
    /// Loads the sound data for MenuStorySerifIndex, moves to the next line, starts it typing, then
    /// advances the database index for the next call.
    /// </summary>
    void PlaySerihu()
    {
        detailModel = Singleton<DataBase>.Instance.GetModel<SerifListModel>().GetSerifDetailByIndex(MenuStorySerifIndex);

        //最終セリフで止める
        if (serihuStep < serihu.Count - 1)
        {
            serihuStep += 1;
        }

        // Voice is played first because it stops running SE; the line's SE, started afterwards
        // without stopping, then plays over the voice.
        PlayVoice(detailModel.voice, true);
        PlaySE(detailModel.se, false);

        // The label is hidden while its text and typewriter effect are set, and the coroutine
        // shows it again one frame later.
        this.labelContent.enabled = false;

        labelContent.text = UILabelUtility.ReplaceNewLine(serihu[serihuStep], "nl");
        CustomTypewriterEffect.AddTypewriterEffect(this.labelContent.gameObject, 40);

        StartCoroutine(iWaitOneFrame(() =>
        {
            this.labelContent.enabled = true;
        }));

        MenuStorySerifIndex += 1;
    }

    /// <summary>
    /// Yields one frame, then runs the action if one was given.
    /// </summary>
    IEnumerator iWaitOneFrame(Action action)
    {
        yield return null;
        if (action != null)
        {
            action.Invoke();
        }
    }

    /// <summary>
    /// An empty name plays nothing; a name with no clip in the story_se bundle logs a warning and
    /// plays nothing.
    /// </summary>
    void PlaySE(string se, bool mustStop)
    {
        if (mustStop)
        {
            Singleton<SoundManager>.Instance.StopSE();
        }

        if (!string.IsNullOrEmpty(se))
        {
            AudioClip clip = AssetbundleListModel.getAssetBundle<AudioClip>("story_se", se, false);
            if (clip != null)
            {
                Singleton<SoundManager>.Instance.PlaySE(clip, 1f, false, false);
            }
            else
            {
                Debug.LogWarning("AudioClip " + se + " is null");
            }
        }
    }

    /// <summary>
    /// Same lookup as PlaySE but from the story_voice bundle; with mustStop it first stops the
    /// sound started by the previous line.
    /// </summary>
    void PlayVoice(string voice, bool mustStop)
    {
        if (mustStop)
        {
            Singleton<SoundManager>.Instance.StopSE();
        }
        
        if (!string.IsNullOrEmpty(voice))
        {
            AudioClip clip = AssetbundleListModel.getAssetBundle<AudioClip>("story_voice", voice, false);
            if (clip != null)
            {
                Singleton<SoundManager>.Instance.PlaySE(clip, 1, true, false);
            }
            else
            {
                Debug.LogWarning("AudioClip " + voice + " is null");
            }
        }
    }
}
