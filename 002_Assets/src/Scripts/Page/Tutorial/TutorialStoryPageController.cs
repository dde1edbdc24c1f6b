/*
 * Runs the tutorial page where the player picks a character name, typed or drawn at random from a
 * fixed list, and saves it to the server. Confirm checks the name and opens a confirmation popup
 * while narrowing UI input to the popup layer; No and Return close the popups and give input back
 * to the Default layer. Yes sends the save request in a connection task: on failure the server's
 * error message is shown in the return popup, and on success registration hooks run, the tutorial
 * status is set to NameInputEnd and the conversation page is opened.
 */
using System;
using UnityEngine;
using Daldatra;


public class TutorialStoryPageController : UIControllerBase
{
    public GameObject Step;
    public GameObject ConfirmButton;
    public GameObject DefaultNameButton;
    public UILabel LabelName;
    //ConfirmPopup
    public UILabel LabelConfirmName;
    public GameObject ConfirmPopup;
    public GameObject ButtonYes;
    public GameObject ButtonNo;
    /// <summary>
    /// The UICamera component is read from this camera whenever the event mask changes; all those
    /// uses check for null first.
    /// </summary>
    public Camera NGUICamera;
    //ReturnPopup
    public GameObject ReturnPopup;
    public GameObject ReturnButton;
    public UILabel ReturnPopupLabel;
    public UITexture MainCharaTexture;

    /// <summary>
    /// 15 localized names for the random-name button.
    /// </summary>
    private string[] defaultNameList = new string[] {Localization.getText("text_unit_carus"), Localization.getText("text_unit_caine"),
                                                     Localization.getText("text_unit_allan"), Localization.getText("text_unit_allen"),
                                                     Localization.getText("text_unit_roy"),  Localization.getText("text_unit_luke"),
                                                     Localization.getText("text_unit_glen"),  Localization.getText("text_unit_noah"),
                                                     Localization.getText("text_unit_will"),  Localization.getText("text_unit_achille"),
                                                     Localization.getText("text_unit_kai"),  Localization.getText("text_unit_phil"),
                                                     Localization.getText("text_unit_van"),  Localization.getText("text_unit_gan"),
                                                     Localization.getText("text_unit_fey") };
										 
    void Awake()
    {
        if (ConfirmButton != null)
            RegistUIButton(ConfirmButton, "OnConfirmButtonClicked");
        if (DefaultNameButton != null)
            RegistUIButton(DefaultNameButton, "OnDefaultNameButtonClicked", UIButtonMessage.Trigger.OnClick, 0f);
        if (ReturnButton != null)
            RegistUIButton(ReturnButton, "OnReturnButtonClicked");
    }
    
    void OnEnable()
    {
        TextureModel textureModel = TextureListModel.GetTextureModel("unit/full", "50001.png");
        if (textureModel != null)
        {
            MainCharaTexture.mainTexture = textureModel.Texture;
        }
        Step.SetActive(true);
        SetAtlasTexture(false);
        SetLabelText(false);
    }

    #region UI Touch Event

    /// <summary>
    /// Yes and No are removed at once, so further taps send no second request; Confirm registers
    /// them again, which lets the player retry after an error.
    /// </summary>
    public void OnButtonYesClicked(GameObject sender)
    {
        UnregistUIButton(ButtonYes);
        UnregistUIButton(ButtonNo);

        UserNameReq reqData = new UserNameReq(this.LabelName.text);
        GroupConnectionTask task = new GroupConnectionTask();
        // The cached user model is dropped before the save request is added.
        Singleton<DataBase>.Instance.DeleteModel<UserDataModel>();
        task.AddRequest<UserSaveNameRequest, UserDataModel>((UserDataModel _) =>
        {
            this.onSaveNameFinish();
        }, false).SetData(reqData)
            .SetOnError((MsgPackDataHeader header) =>
            {
                this.ReturnPopup.SetActive(true);
                this.ConfirmPopup.SetActive(false);
                this.ReturnPopupLabel.text = header.errorMessage;
            });
        task.Enqueue(PageSwitchManager.Effect.InPageLoading);
    }

    public void OnConfirmButtonClicked()
    {
        // An empty name or one equal to the text_name_limit text is refused without opening the
        // popup.
        if (LabelName.text == string.Empty || LabelName.text == Localization.getText("text_name_limit")) { return; }
        this.ConfirmPopup.SetActive(true);
        RegistUIButton(ButtonYes, "OnButtonYesClicked");
        RegistUIButton(ButtonNo, "OnButtonNoClicked");
        ReturnPopup.SetActive(false);

        // The message gets the chosen name and the platform newline as format arguments.
        LabelConfirmName.text = string.Format(Localization.getText("msg_select_unit"), LabelName.text, System.Environment.NewLine);
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));
        }
    }

    public void OnDefaultNameButtonClicked(GameObject sender)
    {
        // Random.Range with ints leaves out its upper bound, so the index runs from 0 to 14 and
        // covers every name.
        this.LabelName.text = defaultNameList[UnityEngine.Random.Range(0, defaultNameList.Length)];
    }

    public void OnButtonNoClicked()
    {
        this.ConfirmPopup.SetActive(false);
        ReturnPopup.SetActive(false);
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("Default"));
        }
    }

    /// <summary>
    /// Does the same as No: closes both popups and restores Default input.
    /// </summary>
    public void OnReturnButtonClicked()
    {
        this.ConfirmPopup.SetActive(false);
        ReturnPopup.SetActive(false);
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("Default"));
        }
    }

    #endregion

    /// <summary>
    /// Runs after the name is saved: notifies both managers of the registration, then saves the
    /// NameInputEnd tutorial status.
    /// </summary>
    void onSaveNameFinish()
    {
        MATManager.Instance.OnRegistration();
        AdjustManager.OnRegistration();

        TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.NameInputEnd,
                delegate (APIRequestBase api)
                {
                    // The status request is sent through the shared connection utility, and only
                    // when it finishes is the conversation page opened, starting from
                    // NameInputEnd.
                    Singleton<BasicConnectionUtility>.Instance.StartConnection(api,
                        delegate ()
                        {
                            Singleton<PageSwitchManager>.Instance.SwitchPage(
                                "conversation_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean,
                                new TutorialConversationPagePretask(TutorialManager.TutorialStatus.NameInputEnd, false));
                        });
                });
    }

}
