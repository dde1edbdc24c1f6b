/*
 * Serial-code entry page: it lists the current serial events from the local database, lets the
 * player pick an event and submit a code to the server, and shows the result in one shared popup.
 * The NGUI camera's event mask acts as shared input state. It is set to the default layer while
 * the page is usable, to no layer while an additive page loads or a request is in flight, and to
 * the popup layer while the popup is open. Every path that opens the popup later restores the
 * default layer when it closes. selectedEventIndex links the pull-down page's choice, delivered
 * through ExecuteSortMessage, to the submit handler.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Daldatra;

public class MenuSerialCodePageController : UIControllerBase {
    
    public Camera NGUICamera;

    public GameObject PopupWindow;
    public UILabel TitleLabel;
    public UILabel BodyLabel;
    public ButtonList PopupWindowButton;
    
    public GameObject SerialFormPullDown;
    public GameObject SubmitSerialCodeButton;
    public UILabel SerialCodeInput;

    public UISprite SerialContentsBackground;
    public UISprite ScheduleBackground;

    public UILabel ScheduleLabel;

    public GameObject DragContents;

    /// <summary>
    /// Holds the eventId of the chosen event, not its array position; -1 means nothing is chosen
    /// yet, and submit then shows the warning popup instead of sending.
    /// </summary>
    private int selectedEventIndex = -1;

    /// <summary>
    /// The numeric values must match the resultCode integers the server returns, because
    /// showResponce compares them as ints.
    /// </summary>
    public enum SerialState
    {
        Null = 0,
        InputSuccess = 1,
        ExpiredEvent = 2,
        UsedSerial = 3,
        InactiveSerial = 4,
        SerialNotFound = 5,
        RefuseByNumLimit = 6,
        SystemError = 7,
        InputDataNotEnough = 8,
    }

    [Serializable]
    public class ButtonList
    {
        public GameObject CenterOKButton;
        public GameObject CenterReturnButton;
        public GameObject LeftCancelButton;
        public GameObject RightOKButton;
    }

    void Awake()
    {
        // The button callbacks are registered once in Awake, not in OnEnable, so they are not
        // added again each time the page is re-enabled.
        if (SerialFormPullDown != null)
        {
            RegistUIButton(SerialFormPullDown, "OnSerialFormPullDownClicked", UIButtonMessage.Trigger.OnClick);
        }
        if (SubmitSerialCodeButton != null)
        {
            RegistUIButton(SubmitSerialCodeButton, "OnSubmitSerialCodeButtonClicked", UIButtonMessage.Trigger.OnClick);
        }
    }

    void OnEnable()
    {
        SetAtlasTexture(false);
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
        }
        InitData();
    }

    /// <summary>
    /// The schedule text is rebuilt from scratch only when at least one event exists. With no
    /// events (or a null array), ScheduleLabel keeps its previous text and the backgrounds are not
    /// resized.
    /// </summary>
    public void InitData()
    {
        SerialEventDataModel[] serialEventDatas = DataBase.Instance.GetModel<SerialEventDataModel[]>();

        //最初の改行
        if (serialEventDatas != null && serialEventDatas.Length > 0)
        {
            ScheduleLabel.text = "\n";
        }
        //データを表示
        if (serialEventDatas != null)
        {
            for (int i = 0, len = serialEventDatas.Length; i < len; i++)
            {
                // Convert.ToDateTime throws if a stored date cannot be converted, which stops the
                // loop partway through the list.
                DateTime beginDate = Convert.ToDateTime(serialEventDatas[i].beginDate);
            	DateTime endDate = Convert.ToDateTime(serialEventDatas[i].endDate);

                // A flag value of 1 shows the real date; any other value shows the localized
                // replacement text. For example, with dispBeginDate 1 and dispEndDate 0, the begin
                // side reads like "2020/04/01 12:00" and the end side is text_13_624.
                string dispBeginDate = serialEventDatas[i].dispBeginDate == 1 ? beginDate.ToString("yyyy/MM/dd HH:mm") : Localization.getText("text_13_623");
                string dispEndDate = serialEventDatas[i].dispEndDate == 1 ? endDate.ToString("yyyy/MM/dd HH:mm") : Localization.getText("text_13_624");
                string eventDate = string.Format(Localization.getText("text_13_625"), dispBeginDate, dispEndDate);

                // Each event appends "name\ndate\n\n" after the leading newline. Two events
                // therefore give "\nA\ndateA\n\nB\ndateB\n\n".
                ScheduleLabel.text = string.Format("{0}{1}\n{2}\n\n", ScheduleLabel.text, serialEventDatas[i].eventName, eventDate);
            }
        }

        //イベントがあれば背景を調整
        if (serialEventDatas != null && serialEventDatas.Length > 0)
        {
            StartCoroutine("resizeContent");
        }
    }

    /// <summary>
    /// It waits until the end of the frame so that ScheduleLabel.height reflects the text set this
    /// frame. The fixed paddings then follow from it: a label 200 high gives a content background
    /// of 510 and a schedule background of 249.
    /// </summary>
    private IEnumerator resizeContent()
    {
        yield return new WaitForEndOfFrame();
        SerialContentsBackground.height = ScheduleLabel.height + 310;
        ScheduleBackground.height = ScheduleLabel.height + 49;
    }

    public void OnSerialFormPullDownClicked()
    {
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
        }
        // Input to this page is blocked with the no-layer mask while the pull-down page loads on
        // top. ExecuteSortMessage and ExecuteBackMessage both set the mask back to the default
        // layer.
        PageSwitchManager.Instance.SwitchPage("serial_form_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional, new SerialFormPageAtlasDLPrerask(), null);
    }

    public void OnSubmitSerialCodeButtonClicked()
    {
        // Submission is refused when no event is selected, or when the input label still shows the
        // localized text it is compared against here. In that case a notice popup opens instead of
        // a request.
        if (selectedEventIndex < 0 || SerialCodeInput.text == Daldatra.Localization.getText("text_13_626"))
        {
            if (NGUICamera != null)
            {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
            }
            PopupWindowButton.CenterReturnButton.SetActive(true);
            RegistUIButton(PopupWindowButton.CenterReturnButton, "OnPopupButtonClicked", UIButtonMessage.Trigger.OnClick);
            TitleLabel.text = Daldatra.Localization.getText("text_13_627");
            BodyLabel.text = Daldatra.Localization.getText("text_13_628");
            PopupWindow.SetActive(true);
            RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, ClosePopupWindow);
        }
        else
        {
            if (NGUICamera != null)
            {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_NONE);
            }
            // The request carries the selected eventId and the raw label text. Input stays blocked
            // until OnReceiveInputSerialCodeRes runs.
            InputSerialCodeReq req = new InputSerialCodeReq(selectedEventIndex, SerialCodeInput.text);
            MsgPackDataAPI api = MsgPackDataAPI.CreatePostConnection<InputSerialCodeReq, InputSerialCodeRes>("/serial_code/input_serial_code", req, OnReceiveInputSerialCodeRes);
            BasicConnectionUtility.Instance.StartConnection(api, null, PageSwitchManager.Effect.None);
        }
    }

    public void OnReceiveInputSerialCodeRes(InputSerialCodeRes res)
    {
        // Input is re-enabled first, so a failed header leaves the page usable without opening any
        // popup.
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
        }
        if (res.header.IsSuccess())
        {
            showResponce(res.inputSerialCodeResult);
        }
        else
        {
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }

    /// <summary>
    /// The server's resultCode chooses the title and body. Five rejection codes share one message
    /// pair. Codes with no case here (Null, InputDataNotEnough, or any other value) leave the
    /// labels as they last were, but the popup still opens.
    /// </summary>
    private void showResponce(InputSerialCodeResultModel res)
    {
        switch (res.resultCode)
        {
            case (int)SerialState.InputSuccess:
                TitleLabel.text = Daldatra.Localization.getText("text_13_629");
                BodyLabel.text = Daldatra.Localization.getText("text_13_630");
                break;
            case (int)SerialState.ExpiredEvent:
            case (int)SerialState.InactiveSerial:
            case (int)SerialState.RefuseByNumLimit:
            case (int)SerialState.SerialNotFound:
            case (int)SerialState.UsedSerial:
                TitleLabel.text = Daldatra.Localization.getText("text_13_631");
                BodyLabel.text = Daldatra.Localization.getText("text_13_632");
                break;
            case (int)SerialState.SystemError:
                TitleLabel.text = Daldatra.Localization.getText("text_13_633");
                BodyLabel.text = Daldatra.Localization.getText("text_13_634");
                break;
        }
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP);
        }
        PopupWindowButton.CenterReturnButton.SetActive(true);
        RegistUIButton(PopupWindowButton.CenterReturnButton, "OnPopupButtonClicked", UIButtonMessage.Trigger.OnClick);
        PopupWindow.SetActive(true);
        RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, ClosePopupWindow);
    }

    /// <summary>
    /// Only the return button and the window are hidden here. Unlike ClosePopupWindow, it does not
    /// unregister the button.
    /// </summary>
    public void OnPopupButtonClicked()
    {
        PopupWindowButton.CenterReturnButton.SetActive(false);
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
        }
        PopupWindow.SetActive(false);
    }

    /// <summary>
    /// フォーム選択
    /// </summary>
    public void ExecuteSortMessage(object param)
    {
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
        }
        StartCoroutine("ActualExecuteSortMessage", param);
    }
    private IEnumerator ActualExecuteSortMessage(object param)
    {
        NetUIController NetUICon = FindObjectOfType<NetUIController>();
        // It polls about once per frame until the NetUIController reports the loading UI as
        // active. A NetUIController must exist in the scene.
        while (!NetUICon.IsNetUIActive(NetUIController.NetUIType.Loading_Type))
        {
            yield return new WaitForSeconds(0.0f);
        }

        int[] obj = (int[])param;
        SerialEventDataModel[] serialEventDatas = DataBase.Instance.GetModel<SerialEventDataModel[]>();
        SerialFormPullDown.GetComponentInChildren<UILabel>().text = string.Format("{0}", serialEventDatas[obj[0]].eventName);
        // The pull-down label shows the event's name, while the stored selection is its eventId,
        // which is later sent to the server.
        selectedEventIndex = serialEventDatas[obj[0]].eventId;
    }


    public void ExecuteBackMessage()
    {
        Debug.Log("ExecuteBackMessage  UnitTopPageController");
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_DEFAULT);
        }
    }


    /// <summary>
    /// OkButtonCallBackFunction is a method name registered on the right button, and the left
    /// button always closes. This method and OpenNoticePopupWindow look up the popup layer by the
    /// name "2dPOPUP" instead of the Config constant, and they register Escape on PopupWindow
    /// rather than on this object.
    /// </summary>
    public void OpenConfirmPopupWindow(string TitleText, string BodyText, string OkButtonCallBackFunction)
    {
        if (TitleLabel != null)
        {
            TitleLabel.text = TitleText;
        }
        if (BodyLabel != null)
        {
            BodyLabel.text = BodyText;
        }

        if (PopupWindowButton.LeftCancelButton != null)
        {
            PopupWindowButton.LeftCancelButton.SetActive(true);
            RegistUIButton(PopupWindowButton.LeftCancelButton, "ClosePopupWindow");
        }
        if (PopupWindowButton.RightOKButton != null)
        {
            PopupWindowButton.RightOKButton.SetActive(true);
            RegistUIButton(PopupWindowButton.RightOKButton, OkButtonCallBackFunction);
        }
        if (PopupWindow != null)
        {
            PopupWindow.SetActive(true);
        }
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));
        }
        RegistNativeButton(PopupWindow, NativeButtonUtility.buttonType.Escape, ClosePopupWindow);
    }

    public void OpenNoticePopupWindow(string TitleText, string BodyText)
    {
        if (TitleLabel != null)
        {
            TitleLabel.text = TitleText;
        }
        if (BodyLabel != null)
        {
            BodyLabel.text = BodyText;
        }

        if (PopupWindowButton.CenterOKButton != null)
        {
            PopupWindowButton.CenterOKButton.SetActive(true);
            RegistUIButton(PopupWindowButton.CenterOKButton, "ClosePopupWindow");
        }
        if (PopupWindow != null)
        {
            PopupWindow.SetActive(true);
        }
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("2dPOPUP"));
        }
        RegistNativeButton(PopupWindow, NativeButtonUtility.buttonType.Escape, ClosePopupWindow);
    }

    /// <summary>
    /// It tears down every button either popup variant may have enabled, skipping missing ones,
    /// then restores the layer named "Default" as the input mask.
    /// </summary>
    public void ClosePopupWindow()
    {
        if (PopupWindowButton.CenterOKButton != null)
        {
            UnregistUIButton(PopupWindowButton.CenterOKButton);
            PopupWindowButton.CenterOKButton.SetActive(false);
        }
        if (PopupWindowButton.CenterReturnButton != null)
        {
            UnregistUIButton(PopupWindowButton.CenterReturnButton);
            PopupWindowButton.CenterReturnButton.SetActive(false);
        }
        if (PopupWindowButton.LeftCancelButton != null)
        {
            UnregistUIButton(PopupWindowButton.LeftCancelButton);
            PopupWindowButton.LeftCancelButton.SetActive(false);
        }
        if (PopupWindowButton.RightOKButton != null)
        {
            UnregistUIButton(PopupWindowButton.RightOKButton);
            PopupWindowButton.RightOKButton.SetActive(false);
        }
        if (PopupWindow != null)
        {
            PopupWindow.SetActive(false);
        }
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << LayerMask.NameToLayer("Default"));
        }
    }
}
