/*
 * Drives the menu top page: it registers each assigned button's click handler in Awake and sends
 * each click to its destination page or webview. Tutorial state decides which buttons are live.
 * During the first-material tutorial only the materia button is set up, and its collider is left
 * off. Every handler shares one lock, the NGUI camera's eventReceiverMask. If the mask is already
 * LAYER_NONE the click is dropped, otherwise the handler sets it, so only the first click goes
 * through. The info and help webviews restore the mask through EnableCamera when they close.
 * IsInviteEnabled decides both the present button's look in OnEnable and where that button leads.
 */
using UnityEngine;
using System.Collections;
using Boomlagoon.JSON;

public class MenuTopPageController : UIControllerBase {
	/// <summary>
	/// Any button may be left unassigned; Awake skips those that are null.
	/// </summary>
	public GameObject HomeButton;
	public GameObject StoryButton;
	public GameObject InfoButton;
	public GameObject PlayerButton;
	public GameObject HelpButton;
	public GameObject UnitButton;
	public GameObject PresentButton;
	public UISprite PresentButtonSprite;
	public UILabel PresentButtonLabel;
	public GameObject SerialCodeButton;
	public GameObject LinkButton;
	public GameObject MigrationButton;
	public GameObject SettingButton;
	public GameObject DLButton;
	public GameObject AgreementButton;
	public GameObject MateriaButton;
	public GameObject PentagramButton;
	public GameObject CreditButton;
	public GameObject EvolutionMaterialsButton;

	/// <summary>
	/// Its eventReceiverMask is the click lock that all handlers check and set.
	/// </summary>
	public UICamera NGUICamera;

	/// <summary>
	/// Found in the scene by Start when it is not assigned; it is needed for the info, help and
	/// redirect webview paths.
	/// </summary>
	public NetUIController NetUICon;


	void Awake()
	{
		// Only the materia button is registered in this tutorial state, and its collider is
		// disabled, so it cannot be tapped until the collider is turned back on.
		if (TutorialManager.IsFirstMaterial())
		{
			if (MateriaButton != null)
			{
				MateriaButton.GetComponent<BoxCollider>().enabled = false;
				this.RegistUIButton(MateriaButton, "OnMateriaButtonClicked");
			}
			// This return skips registration of every other button.
			return;
		}

		if (this.HomeButton != null) {
			// When home is not yet allowed, the button is unregistered and greyed out.
			if (!TutorialManager.CanOpenHome())
			{
				this.UnregistUIButton(HomeButton);
				HomeButton.GetComponentInChildren<UISprite>().color = Color.gray;
			}
			else
			{
				// Home's click handler is attached only after a one-second delay by
				// ButtonRegistration, while the escape key is bound to the same handler at once.
				StartCoroutine(ButtonRegistration());

				RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnHomeButtonClicked);
			}
		}

		if (this.StoryButton != null) {
			this.RegistUIButton(this.StoryButton, "OnStoryButtonClicked");
		}

		if (this.InfoButton != null) {
			this.RegistUIButton(this.InfoButton, "OnInfoButtonClicked");
		}

		if (this.PlayerButton != null) {
			this.RegistUIButton(this.PlayerButton, "OnPlayerButtonClicked");
		}

		if (this.HelpButton != null) {
			this.RegistUIButton(this.HelpButton, "OnHelpButtonClicked");
		}

		if (this.UnitButton != null) {
			this.RegistUIButton(this.UnitButton, "OnUnitButtonClicked");
		}

		if (this.LinkButton != null) {
			this.RegistUIButton(this.LinkButton, "OnLinkButtonClicked");
		}

		if (this.MigrationButton != null) {
			this.RegistUIButton(this.MigrationButton, "OnMigrationButtonClicked");
		}

		if (this.SettingButton != null) {
			this.RegistUIButton(this.SettingButton, "OnSettingButtonClicked");
		}
		
		if (this.DLButton != null) {
			this.RegistUIButton(this.DLButton, "OnDLButtonClicked");
		}
		
		if (this.AgreementButton != null) {
			this.RegistUIButton(this.AgreementButton, "OnAgreementButtonClicked");
		}

		if (MateriaButton != null)
		{
			// The materia button is live only once the tutorial allows it; otherwise it is
			// unregistered and greyed like home.
			if(TutorialManager.CanOpenMaterial())
			{
				this.RegistUIButton(MateriaButton, "OnMateriaButtonClicked");
			}
			else
			{
				this.UnregistUIButton(MateriaButton);
				MateriaButton.GetComponentInChildren<UISprite>().color = Color.gray;
			}
		}

		if (PresentButton != null)
		{
			this.RegistUIButton(PresentButton, "OnPresentButtonClicked");
		}

		if (SerialCodeButton != null)
		{
			this.RegistUIButton(SerialCodeButton, "OnSerialCodeButtonClicked");
		}

		if (PentagramButton != null) 
		{
			this.RegistUIButton(PentagramButton, "OnPentagramButtonClicked");
		}

		if (this.CreditButton != null) {
			this.RegistUIButton(this.CreditButton, "OnCreditButtonClicked");
		}

		if (EvolutionMaterialsButton != null)
		{
			this.RegistUIButton(EvolutionMaterialsButton, "OnEvolutionMaterialsButtonClicked");
		}
	}
	
	void Start()
	{
		if (NetUICon == null) 
		{
			NetUICon = FindObjectOfType<NetUIController> ();
		}
	}
		
	// Use this for initialization
	void OnEnable () {
		SetAtlasTexture (false);
		SetLabelText (false);
		
		// The tutorial status is set first, and the overlay page is loaded additively only in the
		// callback, after that call completes.
		if (TutorialManager.IsFirstMaterial())
		{
			TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.FirstMaterialStart,(api)=>{
				TutorialManager.ppt_id = 416;
				Singleton<PageSwitchManager>.Instance.SwitchPage ("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional,new TutorialCommonPretask(),null);
			});
		}

		// Shows invitation art on the present button, with the label text formatted with a line
		// break as its argument, when invites are enabled.
		if(IsInviteEnabled())
		{
			PresentButtonSprite.spriteName = "btn_invitation";
			PresentButtonLabel.text = string.Format(Daldatra.Localization.getText("text_invite_id_input"), System.Environment.NewLine);
		}
	}

	IEnumerator ButtonRegistration()
	{
		yield return new WaitForSeconds(1f);

		// Runs one second after Awake; see the home branch there.
		this.RegistUIButton(HomeButton, "OnHomeButtonClicked");
	}
	
	public void OnHomeButtonClicked() {
		// Home disables its own collider before the shared lock check, and on success it also sets
		// the camera's culling mask so that camera renders only LAYER_NONE.
		HomeButton.GetComponent<BoxCollider>().enabled = false;
		if (NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) return;
		if (NGUICamera != null) {
			NGUICamera.gameObject.GetComponent<Camera>().cullingMask = 1 << Config.LAYER_NONE;
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		Singleton<PageSwitchManager>.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new HomePagePretask(true), null);
	}
	
	public void OnStoryButtonClicked() {
		if (NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) return;
		if (NGUICamera != null) {
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		Singleton<PageSwitchManager>.Instance.SwitchPage("menu_story_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuStoryPagePretask(), null);
	}

	public void OnInfoButtonClicked() {
		if (NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) return;
		if (NGUICamera != null) {
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		// The webview opens only when both controllers exist. The mask set above stays LAYER_NONE
		// until the close callback runs EnableCamera.
		if (NetUICon != null && NGUICamera != null)
		{
			GameObject webViewObj = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
			WebviewUIController webViewC = webViewObj.GetComponent<WebviewUIController>();
			webViewC.SetFrameActive(true);
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
				// When the webview closes, clicks are re-enabled after EnableCamera's half-second
				// wait.
				webViewC.CloseCallback = delegate()
			{
				StartCoroutine(EnableCamera());
			};
			webViewC.LabelTitle.text = WebviewConfig.MENU_INFO_TEXT;
			WebviewLoader wvLoader = webViewC.GetComponent<WebviewLoader>();
			wvLoader.SetMargins(12,68,18,20);		
			WebviewLoader.LoadURL(WebviewConfig.URL_MENU_INFO);
		}
	}
	
	/// <summary>
	/// Expects a JSON object with a "page" string. It hides the webview and its frame, restores the
	/// default event mask, and switches to that page with the pretask PretaskUtility returns for
	/// the page name. It uses NetUICon and NGUICamera without a null check after the guard.
	/// </summary>
	public void RedirectPage(JSONObject data)
	{
		if (NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) return;
		if (NGUICamera != null) {
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		
		string page = data.GetString("page");
		GameObject webViewObj = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
		WebviewUIController webViewC = webViewObj.GetComponent<WebviewUIController>();
		webViewC.SetFrameActive(false);
		// The mask is set back to default here because the webview's close callback, which would
		// re-enable it, is not used on this path.
		NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		Singleton<PageSwitchManager>.Instance.SwitchPage(page, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, PretaskUtility.getPagePretask(page), null);
	}
	
	public void OnPlayerButtonClicked() {
		if (NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) return;
		if (NGUICamera != null) {
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		Singleton<PageSwitchManager>.Instance.SwitchPage("menu_playerinfo_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuPlayerinfoPagePretask(false, 0), null);
	}

	public void OnHelpButtonClicked() {

		if(NetUICon != null && NGUICamera != null)
		{
			// Unlike the other handlers, the lock check sits inside the null check, so with no
			// NetUICon or camera the click does nothing.
			if (NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) return;
			if (NGUICamera != null) {
				NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
			}
			GameObject webViewObj = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
			WebviewUIController webViewC = webViewObj.GetComponent<WebviewUIController>();
			webViewC.SetFrameActive(true);
			webViewC.SetReturnButton();
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
			webViewC.CloseCallback = delegate() 
			{
				StartCoroutine(EnableCamera());
				// After the help webview closes, the escape key is bound to the home handler
				// again.
				RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnHomeButtonClicked);
			};
			webViewC.LabelTitle.text = WebviewConfig.MENU_HELP_TEXT;
			WebviewLoader wvLoader = webViewC.GetComponent<WebviewLoader>();
			wvLoader.SetMargins(12,68,18,20);
			WebviewLoader.LoadURL(WebviewConfig.URL_MENU_HELP);			
		}
	}

	public void OnUnitButtonClicked()
	{
		if (NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) return;
		if (NGUICamera != null) {
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		Singleton<PageSwitchManager>.Instance.SwitchPage("menu_unitlist_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuUnitlistPagePretask(true), null);
	}

	public void OnLinkButtonClicked() {
		if (NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) return;
		if (NGUICamera != null) {
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		Singleton<PageSwitchManager>.Instance.SwitchPage("menu_link_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuLinkPagePretask(), null);
	}

	public void OnMigrationButtonClicked() {
		if (NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) return;
		if (NGUICamera != null) {
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		Singleton<PageSwitchManager>.Instance.SwitchPage("menu_migration_publication_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuMigrationPublicationPretask(), null);
		// Set after the switch call; the static flag marks that the migration page was not entered
		// from the top page.
		MenuMigrationEnterPageController.IS_FROM_TOP_PAGE = false;
	}

	public void OnSettingButtonClicked() {
		if (NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) return;
		if (NGUICamera != null) {
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		Singleton<PageSwitchManager>.Instance.SwitchPage("menu_setting_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuSettingPagePretask(), null);
	}
	
	public void OnDLButtonClicked() {
		if (NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) return;
		if (NGUICamera != null) {
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		// This switch passes no pretask.
		Singleton<PageSwitchManager>.Instance.SwitchPage("menu_DL_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, null, null);
	}
	
	public void OnAgreementButtonClicked() {
		if (NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) return;
		if (NGUICamera != null) {
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		Singleton<PageSwitchManager>.Instance.SwitchPage("menu_agreement_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuAgreementPagePretask(), null);
	}

	public void OnMateriaButtonClicked()
	{
		if (NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) return;
		if (NGUICamera != null) {
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		Singleton<PageSwitchManager>.Instance.SwitchPage("material_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MaterialPagePretask(), null);
	}

	public void OnPresentButtonClicked()
	{
		if (NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) return;
		if (NGUICamera != null) {
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		// The same check as in OnEnable, so the button's art and its destination agree.
		if(IsInviteEnabled())
		{
			Singleton<PageSwitchManager>.Instance.SwitchPage("menu_invitation_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuInvitationPagePretask(), null);
		}
		else
		{
			Singleton<PageSwitchManager>.Instance.SwitchPage("present_box_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PresentBoxPagePretask(), null);
		}
	}

	public void OnSerialCodeButtonClicked()
	{
		if (NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) return;
		if (NGUICamera != null) {
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		Singleton<PageSwitchManager>.Instance.SwitchPage("menu_serial_code_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuSerialCodePagePretask(), null);
	}

	public void OnPentagramButtonClicked()
	{
		if (NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) return;
		if (NGUICamera != null) {
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}

		// The pentagram page's static settings and BGM type are set before the switch is
		// requested.
		PentagramPageController.PageSettings = PentagramPageController.MENU_SETTINGS;
        PentagramPageController.pentagramBGMToPlay = (int)PentagramController.PentagramBGMType.Normal;
		Singleton<PageSwitchManager>.Instance.SwitchPage("pentagram_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PentagramPagePretask(), null);
	}

	public void OnCreditButtonClicked()
	{
		if (NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) return;
		if (NGUICamera != null) {
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		Singleton<PageSwitchManager>.Instance.SwitchPage("menu_credit_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new MenuCreditPagePretask(), null);
	}

	public void OnEvolutionMaterialsButtonClicked()
	{
		if (NGUICamera != null && NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE) return;
		if (NGUICamera != null) {
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		Singleton<PageSwitchManager>.Instance.SwitchPage("evolution_material_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EvolutionMaterialPagePretask(), null);
	}
	
	IEnumerator EnableCamera()
	{
		// The half-second delay before clicks are accepted again after a webview closes.
		yield return new WaitForSeconds(0.5f);
		
		if (NGUICamera != null) {
			NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
	}
	
	public bool IsInviteEnabled()
	{
		MenuDataModel model = Singleton<DataBase>.Instance.GetModel<MenuDataModel>();
		// inviteConfig is read only when inviteEnabled is true, because && stops early. The string
		// comparison is true when the Android value sorts at or after "1.2.1": "1.3.0" gives a
		// negative CompareTo result, so true, while "1.2.0" gives a positive one, so false.
		if (model != null && model.inviteEnabled && 
		    "1.2.1".CompareTo(model.inviteConfig.validVersion.android) <= 0) 
		{
			return true;
		}
		return false;
	}
}
