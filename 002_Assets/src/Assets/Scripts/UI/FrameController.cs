/*
 * Sizes a framed web view window from screen margins and shows or hides its popup panel.
 * InitMargin must run before ShowWebView's first call, because InitWebView lays out the frame from
 * those margins and registers the close button. enablePopUp and disablePopUp switch the panel
 * between the popup and common layers and block or restore back input. closeButtonPushed is set to
 * true by ShowWebView and back to false by the close button handler.
 */
using UnityEngine;
public class FrameController : UIControllerBase {

	public Camera camera;
	public UIRoot frameRoot;
	public GameObject frameWindow;
	public GameObject closeButton;
	public GameObject framePanel;
	public GameObject webViewObjectParent;
	public GameObject Frame;
	public GameObject TitleGroup;
	public GameObject Title;
	public GameObject FrameBack;

	/// <summary>
	/// Depths that put the close button in front of the frame window.
	/// </summary>
	private float frameWindowZ = -5;
	private float closeButtonZ = -10;
	private bool closeButtonPushed;
	private int webViewLeftMargin;
	private int webViewTopMargin;
	private int webViewRightMargin;
	private int webViewBottomMargin;

	void Awake ()
	{
		closeButtonPushed = false;
	}

	public bool getCloseButtonPushed(){
		return closeButtonPushed;
	}

	/// <summary>
	/// Stores the web view margins in pixels that SetFrameIntoWebView reads.
	/// </summary>
	public void InitMargin(int webViewLeftMargin_, int webViewTopMargin_, int webViewRightMargin_, int webViewBottomMargin_, float frameVerticalMargin_, float frameHorizontalMargin_){
		this.webViewLeftMargin = webViewLeftMargin_;
		this.webViewTopMargin = webViewTopMargin_;
		this.webViewRightMargin = webViewRightMargin_;
		this.webViewBottomMargin = webViewBottomMargin_;
	}

	public void InitMargin(int webViewLeftMargin_, int webViewTopMargin_, int webViewRightMargin_, int webViewBottomMargin_, float frameLeftMargin_, float frameTopMargin_, float frameRightMargin_,float frameBottomMargin_){
		this.webViewLeftMargin = webViewLeftMargin_;
		this.webViewTopMargin = webViewTopMargin_;
		this.webViewRightMargin = webViewRightMargin_;
		this.webViewBottomMargin = webViewBottomMargin_;
	}

	void Start ()
	{
		// The popup starts hidden, with back input enabled.
		disablePopUp();
	}

	void InitWebView(){

		RegistUIButton(closeButton, "OnWebViewCloseButtonClicked");

		SetFrameIntoWebView();
		SetCloseButtonIntoFrame();

	}
	
	/// <summary>
	/// Pass false on the first call only. A second InitWebView would register the close button
	/// again and redo the layout.
	/// </summary>
	public void ShowWebView(bool hasBeenInitialized)
	{
		if (!hasBeenInitialized) {
			InitWebView();
		}
		closeButtonPushed = true;
	}	

	void Update ()
	{
	}

	public void enablePopUp()
	{
		framePanel.SetActive(true);
		webViewObjectParent.SetActive(true);
		LayerManager.DisableBackInput();
		LayerManager.ChangeLayerRecursively(framePanel.transform, Config.LAYER_2DPOPUP);
	}
	
	public void disablePopUp()
	{
		framePanel.SetActive(false);
		webViewObjectParent.SetActive(false);
		LayerManager.EnableBackInput();
		LayerManager.ChangeLayerRecursively(framePanel.transform, Config.LAYER_2DCOMMON);
	}

	private void OnWebViewCloseButtonClicked()
	{
		Debug.Log("onWebViewCloseButtonClicked");
		closeButtonPushed = false;
	}

	private void SetCloseButtonIntoFrame()
	{
	}

	private void SetFrameIntoWebView()
	{
		// The frame covers the screen minus the margins, shifted by half their difference. For
		// example, on a 640x960 screen with margins 20, 100, 40 and 60, it is 580x800 at (-10,
		// 20). The shift uses integer division, so odd differences round toward zero.
		Frame.transform.localScale = new Vector3(Screen.width - webViewLeftMargin - webViewRightMargin, Screen.height - webViewTopMargin - webViewBottomMargin, 0);
		Frame.transform.localPosition = new Vector3((webViewLeftMargin-webViewRightMargin)/2,(webViewTopMargin-webViewBottomMargin)/2, frameWindowZ);
		Debug.Log ("Screen.Width:" + Screen.width + " Screen.height:" + Screen.height);
		Debug.Log ("Frame.transform.localScale");
		Debug.Log (Frame.transform.localScale);
		// The back panel is 4 units wider and 2 taller than the frame, and the title sits 2 units
		// below the frame's top edge.
		FrameBack.transform.localScale = new Vector3(Frame.transform.localScale.x + 4, Frame.transform.localScale.y + 2,frameWindowZ);
		FrameBack.transform.localPosition = Frame.transform.localPosition;
		TitleGroup.transform.localPosition = new Vector3 (0, Frame.transform.localScale.y / 2 - 2, frameWindowZ);
		// backRatio scales the title group and the close button sprite in step with the back
		// panel's width, so they keep their proportions on any screen.
		float backRatio = FrameBack.transform.localScale.x / Title.transform.localScale.x;
		TitleGroup.transform.localScale = new Vector3 (TitleGroup.transform.localScale.x * backRatio, TitleGroup.transform.localScale.y * backRatio, TitleGroup.transform.localScale.z); 
		// The close button sits on the back panel's right edge, one scaled title height above the
		// title group.
		closeButton.transform.localPosition = new Vector3(FrameBack.transform.localScale.x / 2, TitleGroup.transform.localPosition.y + Title.transform.localScale.y * backRatio, closeButtonZ);
		Transform closeButtonSprite = closeButton.transform.GetComponentInChildren<UISprite> ().transform;
		closeButtonSprite.localScale = new Vector3 (closeButtonSprite.localScale.x * backRatio, closeButtonSprite.localScale.y * backRatio, 1);
	}
}
