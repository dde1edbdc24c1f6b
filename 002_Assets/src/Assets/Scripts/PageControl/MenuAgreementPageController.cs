/*
 * Drives an agreement menu page with five buttons. Each button opens a shared webview panel with
 * its own title and URL; the page also has a return button to the login page and a popup. Awake
 * wires the buttons to handlers by method name and records whether login_page is on top of the
 * page history. Start finds the net UI controller if none is assigned, and OnEnable shows or hides
 * the return button from the static PageSettings before resetting it. The NGUI camera's event mask
 * doubles as a busy flag: handlers refuse to run while it holds the LAYER_NONE bit, set that bit
 * themselves, and the webview close callback restores input after half a second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuAgreementPageController : UIControllerBase {

    // 0: 從遊戲設置進來
    public const int DEFAULT_SETTINGS = 0;

    // 1: 從 login_page 進來
    public const int FROM_LOGIN_PAGE_SETTINGS = 1;
    /// <summary>
    /// The enum member shares the value 1 with FROM_LOGIN_PAGE_SETTINGS, so casting it to int
    /// yields the login-page setting.
    /// </summary>
    public enum PageNum { MaintenanceNotice = FROM_LOGIN_PAGE_SETTINGS } // login_page から開いた時

    public GameObject ReturnButton;

    public GameObject Button1;	// 服務協議
    public GameObject Button2;	// 商城離線活動規則
    public GameObject Button3;	// 基金結算
    public GameObject Button4;	// 隱私條款
    public GameObject Button5;	// 股印真石

    // events
    public UICamera NGUICamera;
    public GameObject PopupWindow;
    public GameObject BgButton;

    public NetUIController NetUICon;

    /// <summary>
    /// Callers set this before the page is enabled. OnEnable reads it and resets it to
    /// DEFAULT_SETTINGS, so a value applies to one enable only.
    /// </summary>
    public static int PageSettings;

    /// <summary>
    /// True when login_page was on top of the page history during Awake; it decides whether Escape
    /// leads back to the login page.
    /// </summary>
    private bool historyTop;
    
    #region UIControllerBase
    #region MonoBehaviour
    /// <summary>
    /// The handler names are registered as strings, so they must match the public method names
    /// below; a null button simply gets no handler.
    /// </summary>
    private void Awake() {
        if(ReturnButton != null) {
            RegistUIButton(ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if(Button1 != null) {
            RegistUIButton(Button1, "OnServiceRuleButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if(Button2 != null) {
            RegistUIButton(Button2, "OnCommercialRuleButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if(Button3 != null) {
            RegistUIButton(Button3, "OnFundSettlementButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if(Button4 != null) {
            RegistUIButton(Button4, "OnPrivacyPolicyButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if(Button5 != null) {
            RegistUIButton(Button5, "OnConfirmStockStoneButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        if(BgButton != null) {
            RegistUIButton(BgButton, "OnBgButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        // The history is read only once here, so the Escape behaviour stays fixed for this
        // component's lifetime even if the history changes later.
        if ( PageRoot.PeekHistory()=="login_page") {
            historyTop = true;
        }
	}
	
	private void Start() {
        // Falls back to a scene-wide search. Until NetUICon is found, the webview handlers do
        // nothing, because they require it.
        if(NetUICon == null) {
            NetUICon = GameObject.FindObjectOfType(typeof(NetUIController)) as NetUIController;
        }
	}
    #endregion // MonoBehaviour
    #endregion // UIControllerBase

    #region Event Handler
    public void OnReturnButtonClicked() {
        // A mask equal to the LAYER_NONE bit means another action is already in progress, so a
        // repeated click is dropped.
        if(NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) {
            return;
        }
        if(NGUICamera != null) {
            // Input is blocked before the switch starts, so further taps during loading cannot
            // start a second page switch.
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
        Singleton<PageSwitchManager>.Instance.SwitchPage("login_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new LoginPagePretask(true));
    }

    public void OnPopupButtonClicked() {
        if(PopupWindow != null) {
            PopupWindow.SetActive(true);
        }
        if(NGUICamera != null) {
            // 1 << layer turns a layer index into a single-bit mask, e.g. layer 5 gives 32, so
            // only objects on the popup layer receive events; OnBgButtonClicked undoes this.
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
        }
    }
    #endregion // Event Handler

    #region MonoBehaviour
    private void OnEnable() {
        SetAtlasTexture(false);
        SetLabelText(false);

        // Escape is registered again on every enable, using the action chosen from historyTop.
        RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, getNativeBackAction());
        
        // Values other than 0 and 1 fall through and leave the return button in its previous
        // state.
        switch(PageSettings) {
            case FROM_LOGIN_PAGE_SETTINGS:
                ReturnButton.SetActive(true);
                break;

            case DEFAULT_SETTINGS:
                ReturnButton.SetActive(false);
                break;
        }

        // Resetting here means the next enable hides the return button unless a caller sets
        // PageSettings again.
        PageSettings = DEFAULT_SETTINGS;
	}
    #endregion // MonoBehaviour

    System.Action getNativeBackAction()
    {
        // When login_page sits below this page, Escape reloads it the same way the return button
        // does; otherwise Escape does nothing.
        if ( historyTop )
            return ()=>Singleton<PageSwitchManager>.Instance.SwitchPage("login_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new LoginPagePretask(true));
        else
            return ()=>{};
    }


    #region Handler
    ////////////////////////// 各功能項目 Handler ///////////////////////////
    // 服務協定
    public void OnServiceRuleButtonClicked() {
        // Same busy check as the return button: a click is ignored while input is blocked.
        if(NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) {
            return;
        }
        // Both references are needed. If either is missing, the click does nothing and input stays
        // unblocked.
        if(NetUICon != null && NGUICamera != null) {
            GameObject go = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
            WebviewUIController wvCon = go.GetComponent<WebviewUIController>();
            wvCon.SetFrameActive(true);
            // Blocking this page's camera and moving the footer menu to the default layer hands
            // input to the webview until it closes.
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            /// 關閉網頁按鈕被點擊時要執行的動作
            /// * 開啟 NGUICamera
            /// * 設定 FooterMenu 為互動模式
            wvCon.CloseCallback = delegate() {
                // The callback is assigned anew on every open, replacing the previous one, so one
                // restore runs per close. The coroutine runs on this component, so this object
                // must be active when the webview closes.
                StartCoroutine(this.EnableCamera());
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
                // Escape is registered again so that it maps to getNativeBackAction after the
                // webview closes.
                RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, getNativeBackAction());
            };
            wvCon.LabelTitle.text = WebviewConfig.MENU_SERVICE_RULE_TEXT;
            WebviewLoader wvLoader = wvCon.GetComponent<WebviewLoader>();
            // The margins go to the loader instance on the webview object, while the URL is loaded
            // through a static call on WebviewLoader.
            wvLoader.SetMargins(12, 68, 18, 20);
            WebviewLoader.LoadURL(WebviewConfig.URL_MENU_SERVICE_RULE);
        }
    }

    // 商城離線活動規則
    public void OnCommercialRuleButtonClicked() {
        // Same flow as OnServiceRuleButtonClicked; only the title and URL constants differ.
        if(NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) {
            return;
        }
        if(NetUICon != null && NGUICamera != null) {
            GameObject go = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
            WebviewUIController wvCon = go.GetComponent<WebviewUIController>();
            wvCon.SetFrameActive(true);
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            /// 關閉網頁按鈕被點擊時要執行的動作
            /// * 開啟 NGUICamera
            /// * 設定 FooterMenu 為互動模式
            wvCon.CloseCallback = delegate() {
                StartCoroutine(this.EnableCamera());
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
                RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, getNativeBackAction());
            };
            // The title text and the URL constant must stay paired for this button.
            wvCon.LabelTitle.text = WebviewConfig.MENU_COMMERCIAL_RULE_TEXT;
            WebviewLoader wvLoader = wvCon.GetComponent<WebviewLoader>();
            wvLoader.SetMargins(12, 68, 18, 20);
            WebviewLoader.LoadURL(WebviewConfig.URL_MENU_COMMERCIAL_RULE);
        }
    }

    // 基金結算
    public void OnFundSettlementButtonClicked() {
        // Same busy check, panel setup and close callback as the other webview handlers, with the
        // fund settlement title and URL.
        if(NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) {
            return;
        }
        if(NetUICon != null && NGUICamera != null) {
            GameObject go = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
            WebviewUIController wvCon = go.GetComponent<WebviewUIController>();
            wvCon.SetFrameActive(true);
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            /// 關閉網頁按鈕被點擊時要執行的動作
            /// * 開啟 NGUICamera
            /// * 設定 FooterMenu 為互動模式
            wvCon.CloseCallback = delegate() {
                StartCoroutine(this.EnableCamera());
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
                RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, getNativeBackAction());
            };
            wvCon.LabelTitle.text = WebviewConfig.MENU_FUND_SETTLEMENT_TEXT;
            WebviewLoader wvLoader = wvCon.GetComponent<WebviewLoader>();
            wvLoader.SetMargins(12, 68, 18, 20);
            WebviewLoader.LoadURL(WebviewConfig.URL_MENU_FUND_SETTLEMENT);
        }
    }

    // 隱私條款
    public void OnPrivacyPolicyButtonClicked() {
        // Follows the shared webview flow, with the privacy policy title and URL constants.
        if(NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) {
            return;
        }
        if(NetUICon != null && NGUICamera != null) {
            GameObject go = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
            WebviewUIController wvCon = go.GetComponent<WebviewUIController>();
            wvCon.SetFrameActive(true);
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            /// 關閉網頁按鈕被點擊時要執行的動作
            /// * 開啟 NGUICamera
            /// * 設定 FooterMenu 為互動模式
            wvCon.CloseCallback = delegate() {
                StartCoroutine(this.EnableCamera());
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
                RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, getNativeBackAction());
            };
            wvCon.LabelTitle.text = WebviewConfig.MENU_PRIVACY_POLICY_TEXT;
            WebviewLoader wvLoader = wvCon.GetComponent<WebviewLoader>();
            wvLoader.SetMargins(12, 68, 18, 20);
            WebviewLoader.LoadURL(WebviewConfig.URL_MENU_PRIVACY_POLICY);
        }
    }

    // 股印真石
    public void OnConfirmStockStoneButtonClicked() {
        // Follows the shared webview flow. A second tap before the close callback's delay ends is
        // rejected by the busy check.
        if(NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) {
            return;
        }
        if(NetUICon != null && NGUICamera != null) {
            GameObject go = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
            WebviewUIController wvCon = go.GetComponent<WebviewUIController>();
            wvCon.SetFrameActive(true);
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            /// 關閉網頁按鈕被點擊時要執行的動作
            /// * 開啟 NGUICamera
            /// * 設定 FooterMenu 為互動模式
            wvCon.CloseCallback = delegate() {
                StartCoroutine(this.EnableCamera());
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
                RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, getNativeBackAction());
            };
            // Title and URL come from the MENU_CONFIRM_STONE pair in WebviewConfig.
            wvCon.LabelTitle.text = WebviewConfig.MENU_CONFIRM_STONE_TEXT;
            WebviewLoader wvLoader = wvCon.GetComponent<WebviewLoader>();
            wvLoader.SetMargins(12, 68, 18, 20);
            WebviewLoader.LoadURL(WebviewConfig.URL_MENU_CONFIRM_STONE);
        }
    }

    // Popup 彈窗
    public void OnBgButtonClicked() {
        // Closes the popup and returns event handling to the default layer at once, without the
        // delay used after a webview.
        if(PopupWindow != null) {
            PopupWindow.SetActive(false);
        }
        if(NGUICamera != null) {
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
    }
    #endregion // Handler

    #region Debug
    /// <summary>
    /// Sets the mask back to the default layer after 0.5 seconds. Until then the busy check in
    /// every handler keeps rejecting clicks, and if the camera is gone nothing is restored.
    /// </summary>
    private IEnumerator EnableCamera() {
        yield return new WaitForSeconds(0.5f);
        if(NGUICamera != null) {
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
        }
    }
    #endregion // Debug
}
