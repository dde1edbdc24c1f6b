/*
 * Runs the summon top page: tab buttons switch an embedded web view between summon URLs, and NGUI
 * popups confirm the summons, medal trades and AP resets that the web view requests through JSON
 * data. A tab handler hides the web view, blocks input and slides a marker with iTween. When the
 * tween completes, the web view is reloaded from createUrl, and input comes back 0.2 s later.
 * Input routing is shared state: popups narrow the NGUI camera's event mask and the footer layer,
 * and the cancel and close paths restore them. The chosen tab id is kept in a
 * SummonTopPageParamModel in the DataBase singleton, so OnEnable can reopen that tab and createUrl
 * can pick its URL.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

public class SummonTopPageController : UIControllerBase
{
	/// <summary>
	/// Decides what OK on the shared Popup does: MedalShop sends a trade request, and Summon
	/// switches to the summon effect page. The value goes back to Summon after a trade is sent and
	/// whenever the popup is cancelled.
	/// </summary>
	private enum ExecType
	{
		MedalShop,
		Summon
	} ;

	//=============================================================
	// インスペクタ上での設定項目
	//=============================================================
	// Footerボタン
	public GameObject WorldHomeButton;
	//
	public GameObject Button1;
	public GameObject Button2;
	public GameObject Button3;
	public GameObject Button4;
	public GameObject ButtonMark;
	public GameObject Panel3;
	public GameObject TutorialNormalButton;
	public GameObject WorldSelector;
	public UICamera NGUICamera;
	public NetUIController NetUICon;
	public GameObject BottomLeft;
	public GameObject TopRight;
	public UILabel SummonStoneLabel;
	public UILabel SummonPointLabel;
	public UILabel MedalLabel;
	public UILabel UnitLabel;
	public GameObject Popup;
	public GameObject PopupBackgroundLayer;
	public GameObject PopupOKButton;
	public GameObject PopupCancelButton;
	public GameObject PopupReturnButton;
	public UILabel PopupContent;
	public UILabel TitleLabel;
	public GameObject UnitPresentPopup;
	public UILabel UnitPresentPopupUnitName;
	public GameObject UnitPresentPopupCancelButton;
	public GameObject webview;
	// エラー
	public GameObject PopupError;
	public UILabel PopupErrorMessage;
	public GameObject PopupErrorCloseButton;
	// APリセット
	public GameObject APResetPopup;
	public UILabel APLabel1;
	public UILabel APLabel2;
	public GameObject APResetOKButton;
	public GameObject APResetCancelButton;

	public string SummonConfirm;
	public string SummonX10Confirm;
	public string NormalConfirm;
	public string NormalX10Confirm;

	/// <summary>
	/// Filled from the web view's "type" string in ExecuteSummonStart, then copied into
	/// SummonSelectedModel when OK is pressed (the tutorial forces Normal instead).
	/// </summary>
	public enum SummonType
	{
		Rare = 0,	
		RareX10 = 1,
		World_Human = 2,
		Normal = 3,
		NormalX10 = 4,
		Medal = 5
	}

	public SummonType type;

	/// <summary>
	/// Set by ExecuteSummonStart from the web view's JSON; summonId and summonNum are handed to
	/// SummonEffectPagePretask on OK.
	/// </summary>
	public int summonId = 0;
	public int summonNum = 0;
	public bool summonCanExec = false;
	public int summonPrice = 0;

	/// <summary>
	/// Set by ExecuteMedalTradeStart; the id and trade count become the query of the tradeExec
	/// request sent on OK.
	/// </summary>
	public int medalShopMstId = 0;
	public int medalShopTradeNum = 0;
	public int useMedalNum = 0;
	public string medalShopMstName = string.Empty;

	//=============================================================
	// 動作用変数
	//=============================================================
	ExecType doType = ExecType.Summon;
	/// <summary>
	/// Set by Init and cleared by OnDisable, so the currency and unit labels are refreshed from
	/// UserDataModel each time the page is enabled again.
	/// </summary>
	private bool _init = false;
	// 水平ローテションパネルスクリプト
	public UICircle uiCircle;
	public GameObject[] circleItems;
	private GameObject selectedCircleItem;
	public SummonFieldSelectorController FieldSelectorController;
	/// <summary>
	/// Static, so it outlives this component; OnEnable reads it only when no tab is stored in the
	/// param model.
	/// </summary>
	public static int? pageId = null;
	/// <summary>
	/// Consumed by the next OnCompleteMoveTo, so the tab slide that follows a forced popup doesn't
	/// show and reload the web view over that popup.
	/// </summary>
	private bool isStartPopup = false;	// ポップアップを強制表示した場合にtrue
	/// <summary>
	/// Overwritten by the "tab" field of medal trade data and used to rebuild WebviewLoader.Url
	/// after a successful trade.
	/// </summary>
	string medal_tab = "card";

	private void Awake ()
	{
		// In the first-normal-summon tutorial only the tutorial and OK buttons are wired, and the
		// colliders of tabs 2 to 4 are disabled so the user can't leave the normal summon tab.
		// Otherwise every tab, popup and AP reset button is wired with a 0.5f argument, and Escape
		// on Popup leads to OnBackButtonClicked.
		if (TutorialManager.IsFirstNormalSummon ()) {
			// Init NGUICAMERA
			if (NGUICamera != null) {
				// Blocks all NGUI input; the tutorial flow started in OnEnable takes over from
				// here.
				NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_NONE;
			}

			// Init Footer Menu
			FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);

			// Regist NativeButton
			if (TutorialNormalButton != null)
				RegistUIButton (TutorialNormalButton, "OnTutorialNormalButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			
			if (PopupOKButton != null)
				RegistUIButton (PopupOKButton, "OnPopupOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			
			// 他のタブボタンを無効化
			if (Button2 != null)
				Button2.GetComponent<BoxCollider> ().enabled = false;
			
			if (Button3 != null)
				Button3.GetComponent<BoxCollider> ().enabled = false;
			
			if (Button4 != null)
				Button4.GetComponent<BoxCollider> ().enabled = false;

		}
		else {
			if (WorldHomeButton != null) {
				// The shop handler is attached only after the 1.5 s wait in ButtonRegistration,
				// even though the button is enabled at once.
				StartCoroutine(ButtonRegistration ());

				//目玉ボタンがタップできないの対応
				WorldHomeButton.GetComponent<UIButton>().isEnabled = true;
			}

			// Regist NativeButton
			if (Button1 != null)
				RegistUIButton (Button1, "OnButton1Clicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			
			if (Button2 != null)
				RegistUIButton (Button2, "OnButton2Clicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			
			if (Button3 != null)
				RegistUIButton (Button3, "OnButton3Clicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			
			if (Button4 != null)
				RegistUIButton (Button4, "OnButton4Clicked", UIButtonMessage.Trigger.OnClick, 0.5f);

			if (PopupOKButton != null)
				RegistUIButton (PopupOKButton, "OnPopupOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			
			if (PopupCancelButton != null)
				RegistUIButton (PopupCancelButton, "OnPopupCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "cancel01");
			
			if (PopupBackgroundLayer != null)
				RegistUIButton (PopupBackgroundLayer, "OnPopupBackgroundLayerClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			
			if (PopupReturnButton != null)
				RegistUIButton (PopupReturnButton, "OnPopupCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
			
			if (UnitPresentPopupCancelButton != null)
				RegistUIButton (UnitPresentPopupCancelButton, "OnUnitPresentPopupCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			
			if (PopupErrorCloseButton != null)
				RegistUIButton (PopupErrorCloseButton, "OnPopupErrorCloseButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			
			if (APResetOKButton != null)
				RegistUIButton (APResetOKButton, "OnAPResetOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			
			if (APResetCancelButton != null)
				RegistUIButton (APResetCancelButton, "OnAPResetCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);

			RegistNativeButton (Popup, NativeButtonUtility.buttonType.Escape, new Action (OnBackButtonClicked));

		}
	}

	/// <summary>
	/// Waits 1.5 s before wiring the home button to OnShopButtonClicked; until then a tap on it
	/// triggers no handler from this class.
	/// </summary>
	private IEnumerator ButtonRegistration ()
	{
		// ビデオのよってはAndroidのボーラが出る事があるで1.5秒Delay入れる
		yield return new WaitForSeconds (1.5f);

		// Regist NativeButton
		RegistUIButton (WorldHomeButton, "OnShopButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
	}

	// Use this for initialization
	void Start ()
	{	
	}

	/// <summary>Raises the enable event.</summary>
	void OnEnable ()
	{
		// ========================================================
		// 画像とラベルのセット
		// ========================================================
		SetAtlasTexture(false);
		// Runs each time the page becomes active: refreshes art and labels, runs Init when needed,
		// disables the tab toggles for one second, then picks the tab to open and any popup to
		// force open.
		SetLabelText (false);

		// ========================================================
		// 初期化
		// ========================================================
		if (!_init) {
			// Init runs once per enable cycle, because OnDisable clears the flag.
			Init ();
		}

		// ========================================================
		// ページの初期化
		// ========================================================
		// Toggleコンポネントを無効にする
		SwitchToggleComponentStatus(false);
		// 1秒後にToggleコンポネントを有効にする
		StartCoroutine("SwitchToggleComponentStatusDelay", true);

		// ネットワークパーフェクトリーダー参照取得 NULLの場合 //
		if (NetUICon == null) {
			// Fallback lookup when the inspector reference is not set.
			NetUICon = FindObjectOfType<NetUIController>();
		}

		// 選択ユニットの取得
		UnitSelectedModel unit = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel> ();

		// ページの初期化とウェブビューの起動 //
		if (!TutorialManager.IsFirstNormalSummon()) {
			// ユニットデータが切り替わらないの場合     //
			if(unit == null || null == unit.unitMstModel || unit.unitMstModel.isPresent == false){
				// The web view is started only when no present unit is waiting; otherwise the unit
				// present popup shown further down takes the screen.
				StartPage();
			}
		}

		// もし初めての場合 //
		if (TutorialManager.IsFirstNormalSummon()) {
			// The tutorial plays its own BGM; nothing is played if the asset bundle returns null.
			AudioClip bgm = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", "bgm_kingdom", true);
			if (bgm != null) {
				Singleton<SoundManager>.Instance.PlayBGM(bgm, true, true);
			}
		}

		// ページ移動のモデルを取得
		SummonTopPageParamModel pageParamModel = Singleton<DataBase> .Instance. GetModel<SummonTopPageParamModel>();

		// A stored non-zero ButtonId reopens that tab; only 2, 3 and 4 match a case, so ButtonId 1
		// opens nothing here.
		if(null != pageParamModel && 0 != pageParamModel.ButtonId)
		{
			switch(pageParamModel.ButtonId)
			{
			case 2:
				OnButton2Clicked();
				break;
			case 3:
				OnButton3Clicked();
				break;
			case 4:
				OnButton4Clicked();
				break;
			}
		}
		else
		{
			// A fresh model is stored before any tab handler runs, because each handler writes
			// ButtonId into the model it gets back from DataBase.
			pageParamModel = ScriptableObject.CreateInstance<SummonTopPageParamModel>();
			Singleton<DataBase>.Instance.SetModel<SummonTopPageParamModel>(pageParamModel);

			if (!TutorialManager.IsFirstNormalSummon()) {
				// pageId 8888 opens tab 4 and 0 opens tab 3; null or any other value opens tab 2,
				// whichever way the FieldId test goes.
				if (pageId == 8888) {
					// イベント召喚の場合
					OnButton4Clicked ();
				} else if (pageId == 0) {
					// 地域召喚の場合
					OnButton3Clicked ();
				} else {
					if (FieldSelectorController.FirstItem.GetComponent<FieldIconBaseController> ().FieldId >= 9) { // 全世界召喚

						OnButton2Clicked ();

					} else {

						// 地域召喚
						OnButton2Clicked ();

					}
				}
			}
			else
			{
				// The tutorial always starts on tab 3.
				OnButton3Clicked ();
			}
		}

		// Reset on every enable; ExecuteSummonStart overwrites it before a summon confirm is
		// shown.
		type = SummonType.Rare;

		// もし初めての場合 //
		if(TutorialManager.IsFirstNormalSummon()){

			// 一秒待つ //
			Singleton<CoroutineUtility> .Instance.WaitAndExecute(1f, delegate() {
				// Panel3を表示 //
				Panel3.SetActive ( true );

				// 退屈テクスチャーの置き換えを行う //
				UITexture texture = Panel3.transform.FindChild("item03").GetComponent<UITexture>();

				// CSVで定義されている現在選択されている言語の取得 //
				string language_code = Daldatra.Localization.getLanguageCode(); 

				// もし日本語の場合 //
				if(language_code == "ja" ) {
					language_code = "en"; 
				}

				// リソースをそのままロード //
				texture.mainTexture = UnityEngine.Resources.Load<Texture>(string.Format("Img/summon_page/img_summon_n_top01_{0}", language_code));

				// チュートリアルのステータスを更新する
				TutorialManager.SetTutorialStatus(
					TutorialManager.TutorialStatus.FirstNormalSummonStart, 
					delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection(
						api, 
						delegate() {
							Singleton<PageSwitchManager>.Instance.SwitchPage(
							"conversation_page", 
							PageSwitchManager.Effect.None, 
							PageSwitchManager.LoadType.Additional, 
							new TutorialConversationPagePretask(TutorialManager.TutorialStatus.FirstNormalSummonStart, false), 
							null);
						}, 
						PageSwitchManager.Effect.None);
						
					});
			});

		// それ以外の場合 //
		// 経由される場合 //
		}else{

			// A pending present unit hides the web view, confines input to the 2D popup layer and
			// shows its name in UnitPresentPopup.
			if (null != unit && null != unit.unitMstModel && true == unit.unitMstModel.isPresent)
			{
				// スタートポップを表示 //
				if (null != NetUICon && true == NetUICon.IsNetUIActive(NetUIController.NetUIType.Webview_Type))
				{
					NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
				}
				
				// ポップアップのユニット名を取得 //
				UnitPresentPopupUnitName.text = unit.unitMstModel.name;
				
				// クリック範囲を現在のポップアップに限定 //
				NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
				
				// フッターメニューのタッチを帰属のレベルに //
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
				
				// ポップアップ //
				UnitPresentPopup.SetActive(true);
				
				// 一度表示したら落とす //
				unit = null;
				
				// Storing null clears the selection, so the next enable skips this popup and runs
				// StartPage instead.
				Singleton<DataBase>.Instance.SetModel<UnitSelectedModel> (unit);

				// ポップアップ強制表示を記録する //
				isStartPopup = true;
				
			}else{

				// An error flagged for display is shown once, and its willShowMessage flag is then
				// cleared and stored back.
				OnErrorModel errorModel = Singleton<DataBase> .Instance. GetModel<OnErrorModel>();
				// エラー表示 //
				if (null != errorModel && true == errorModel. willShowMessage)
				{
					// ネットwebビューを停止 //
					if (null != NetUICon)
					{
						NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
					}
					
					// NGUIカメラのクリック範囲を現在のポップアップに限定 //
					NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
					
					// フッターメニューのクリック範囲を指定クラス以外に限定 //
					FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
					
					// エラーデータを表示 //
					PopupErrorMessage.text = errorModel. header. errorMessage;
					
					// Popup表示 //
					PopupError.SetActive(true);
					
					// エラー表示を無効に //
					errorModel.willShowMessage = false;
					
					Singleton<DataBase>.Instance.SetModel<OnErrorModel> (errorModel);

					// ポップアップ強制表示を記録する //
					isStartPopup = true;
				}


			}
		}
	}

	// カメラを再有効； ウェブビューのタップが失敗した場合用 ; //
	public void EnableCamera(){
		// Restores normal input on this page and on the footer, for when a tap in the web view
		// fails.
		if(NGUICamera != null ){
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		
		// Init Footer Menu
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
	}


	//=============================================================
	// 本メソットはGameObject.SetActive( false );の場合以外は呼びないように
	//=============================================================
	void OnDisable ()
	{	
		// Clearing the flag makes the next OnEnable call Init again.
		this._init = false;
	}

	/// <summary>初期化.</summary>
	public void Init ()
	{
		// ユーザーデータの取得 //
		UserDataModel userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>() ;

		// もしある場合 //
		if(null != userData){
			// Each label is a localized format string filled with one value from UserDataModel; if
			// no user data is stored, the labels keep their old text.
			SummonStoneLabel.text = string.Format (Daldatra.Localization.getText ("msg_present_stone_count"), userData.coin);
			MedalLabel.text = string.Format (Daldatra.Localization.getText ("msg_present_medal_bount"), userData.medal);
			SummonPointLabel.text = string.Format ("[ffd11b]{0}[-]" + Daldatra.Localization.getText ("text_prefab_23"), userData.gachaPoint);

			// At tutorial step 14 or below the count shown is the fixed 3, so with maxUnit 50 the
			// label reads "3/50" inside the colour tag.
			if (userData.tutorialStep <= 14) {
				UnitLabel.text = string.Format ("[ffd11b]{0}[-]/{1}", 3, userData.maxUnit);
			} else {
				UnitLabel.text = string.Format ("[ffd11b]{0}[-]/{1}", userData.unitCount, userData. maxUnit);
			}
		}

		// 初期化を終了にセット //
		this._init = true;
	}

	/// <summary> ページの初期化、必要に応じてウェブビューの初期化 </summary>
	/// <param name="needReload">今あるwebViewをリロードするか.</param>
	public void StartPage( bool needReload = false ){

		// Panel3を非表示 //
		Panel3.SetActive ( false );

		// The web view is shown with its frame off and fitted between the BottomLeft and TopRight
		// anchors, converted to screen points. Example: on a 1080x1920 screen with bottomLeft.x 40
		// and topRight (1040, 1700), the arguments are (40, 1920-1700+12=232, 1080-1040=40, 0);
		// screen y counts up from the bottom, so the top margin is the height minus y.
		if(NetUICon != null && NGUICamera != null){

			// ウェブビューの有効 //
			webview = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
			WebviewUIController webView = webview.GetComponent<WebviewUIController>();

			// フレームを閉じる //
			webView.SetFrameActive(false);

			Vector2 bottomLeft = NGUICamera.gameObject.camera.WorldToScreenPoint(BottomLeft.transform.position);
			Vector2 topRight = NGUICamera.gameObject.camera.WorldToScreenPoint(TopRight.transform.position);

			WebviewLoader loader = webView.GetComponent<WebviewLoader> ();
			loader.SetMargins((int)bottomLeft.x, (int)(Screen.height-topRight.y+12), (int)(Screen.width-topRight.x), 0);
		}

		// もしリロードする場合 //
		if(needReload){
			// Reloads the last URL the loader stored; callers pass true after closing a popup that
			// had hidden the web view.
			WebviewLoader.LoadURL(WebviewLoader.Url);
		}
	}

	/// <summary>ボタンが押された時の処理.</summary>
	public void OnTutorialNormalButtonClicked (){
		OnPopupOKButtonClicked ();
	}

	/// <summary>ボタンが押された時の処理.</summary>
	public void OnButton2Clicked ()
	{
		// Tab switch: the popup closes, the web view hides and all NGUI input is blocked while the
		// marker slides for 0.35 s. OnCompleteMoveTo then reloads the web view for this tab.
		if(Popup.activeSelf)
			Popup.SetActive( false );

		NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);

		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);

		iTween.MoveTo (this.ButtonMark, iTween.Hash (
			"x", 2,
			"islocal", true,
			"time", 0.35f,
			"oncomplete", "OnCompleteMoveTo",
			"oncompletetarget", gameObject)
		);

		// Tab 2 slides the selector to x -142, while tabs 3 and 4 put it at x 200.
		iTween.MoveTo (this.WorldSelector, iTween.Hash (
			"x", -142,
			"islocal", true,
			"time", 0.35f)
		);

		// Exactly one tab toggle is left on.
		this.Button2.GetComponent<UIToggle>().value = true;
		this.Button1.GetComponent<UIToggle>().value = this.Button3.GetComponent<UIToggle>().value = this.Button4.GetComponent<UIToggle>().value = false;
		
		// Expects the param model to exist, which OnEnable ensures before it calls any tab
		// handler.
		SummonTopPageParamModel model = Singleton<DataBase> .Instance. GetModel<SummonTopPageParamModel>();
		model.ButtonId = 2;
		Singleton<DataBase>.Instance.SetModel<SummonTopPageParamModel>(model);
	}

	/// <summary>ボタンが押された時の処理.</summary>
	public void OnButton3Clicked ()
	{
		if(Popup.activeSelf)
			Popup.SetActive( false );
		
		NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);

		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);

		// Same steps as OnButton2Clicked, with the marker at x 231.5.
		iTween.MoveTo (this.ButtonMark, iTween.Hash (
			"x", 231.5f,
			"islocal", true,
			"time", 0.35f,
			"oncomplete", "OnCompleteMoveTo",
			"oncompletetarget", gameObject)
		);

		iTween.MoveTo (this.WorldSelector, iTween.Hash (
			"x", 200,
			"islocal", true,
			"time", 0.35f)
		);

		this.Button3.GetComponent<UIToggle>().value = true;
		this.Button1.GetComponent<UIToggle>().value = this.Button2.GetComponent<UIToggle>().value = this.Button4.GetComponent<UIToggle>().value = false;

		SummonTopPageParamModel model = Singleton<DataBase> .Instance. GetModel<SummonTopPageParamModel>();
		model.ButtonId = 3;
		Singleton<DataBase>.Instance.SetModel<SummonTopPageParamModel>(model);
	}
		
	/// <summary>ボタンが押された時の処理.</summary>
	public void OnButton4Clicked ()
	{
		if(Popup.activeSelf)
			Popup.SetActive( false );

		NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);

		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);

		// Same steps as OnButton2Clicked, with the marker at x 461.
		iTween.MoveTo (this.ButtonMark, iTween.Hash (
			"x", 461,
			"islocal", true,
			"time", 0.35f,
			"oncomplete", "OnCompleteMoveTo",
			"oncompletetarget", gameObject)
		);

		iTween.MoveTo (this.WorldSelector, iTween.Hash (
			"x", 200,
			"islocal", true,
			"time", 0.35f)
		);

		this.Button4.GetComponent<UIToggle>().value = true;
		this.Button1.GetComponent<UIToggle>().value = this.Button2.GetComponent<UIToggle>().value = this.Button3.GetComponent<UIToggle>().value = false;

		SummonTopPageParamModel model = Singleton<DataBase> .Instance. GetModel<SummonTopPageParamModel>();
		model.ButtonId = 4;
		Singleton<DataBase>.Instance.SetModel<SummonTopPageParamModel>(model);
	}

	private void OnCompleteMoveTo ()
	{
		// ポップアップ強制表示の場合はURLリロードしない
		if (isStartPopup) {
			// The first slide after a forced popup neither reloads the web view nor restores
			// input; the popup's close handler restores it.
			isStartPopup = false;
			return;
		}

		// チュートリアルステップが未完了の場合 //
		if(!TutorialManager.IsFirstNormalSummon()){
			// Outside the tutorial the web view is shown and loaded with the URL for the tab
			// stored in the param model.
			NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
			WebviewLoader.LoadURL(this.createUrl ());
		}

		StartCoroutine("OnMaybeCompleteLoad");
	}

	private IEnumerator OnMaybeCompleteLoad ()
	{
		// After 0.2 s the NGUI input comes back (outside the tutorial) and the footer is restored
		// in every case.
		yield return new WaitForSeconds (.2f);
		if(!TutorialManager.IsFirstNormalSummon()){
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
	}

	private void ChangeToggleScriptActiveState (bool active)
	{
		this.Button1.GetComponent<UIToggle>().enabled = active;
		this.Button2.GetComponent<UIToggle>().enabled = active;
		this.Button3.GetComponent<UIToggle>().enabled = active;
		this.Button4.GetComponent<UIToggle>().enabled = active;
	}

	//=============================================================
	// ポプオーバー処理
	//=============================================================

	public void OnPopupOKButtonClicked ()
	{

		// Input is blocked first so that no second tap lands during the trade request or the page
		// switch.
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);

		if (doType == ExecType.MedalShop) {
			Popup.SetActive( false );
			int ts = DateTimeUtility.GetUnixTimeStampNow();
			// The query carries the item id, the count and the current Unix time, for example
			// "/item/tradeExec?id=12&num=3&ts=T".
			string urlString = string.Format ("/item/tradeExec?id={0}&num={1}&ts={2}", medalShopMstId, medalShopTradeNum, ts);
			MsgPackDataAPI  api = MsgPackDataAPI.CreateConnection<MedalShopTradeResultRes>(urlString,OnReceiveMedalShopTradeResult);
			Singleton<BasicConnectionUtility>.Instance.StartConnection( api , null , PageSwitchManager.Effect.None);
			// Resetting here means the next OK press is a summon unless another trade is started.
			doType = ExecType.Summon;
		} else {
			// The summon path records the summon type, tells the unit top page to return here, and
			// clears any old summon result before switching to the effect page.
			SummonSelectedModel selected = ScriptableObject.CreateInstance<SummonSelectedModel>();
			if (TutorialManager.IsFirstNormalSummon ()) {
				selected.type = SummonType.Normal;
			} else {
				selected.type = this.type;
			}

			Singleton< DataBase >.Instance. SetModel< SummonSelectedModel >( selected );

			UnitTopPageParamModel topPageParamModel	 = Singleton<DataBase> .Instance. GetModel<UnitTopPageParamModel> ();
			// Unity's bool conversion on objects: a missing model is replaced by a new instance.
			if( ! topPageParamModel ){
				topPageParamModel	 = ScriptableObject.CreateInstance<UnitTopPageParamModel>();
			}
			topPageParamModel.returnTo = PageName.SummonTopPage;
			Singleton<DataBase> .Instance. SetModel< UnitTopPageParamModel >( topPageParamModel );

			// nullを渡し有効に
			RegistNativeButton (null, NativeButtonUtility.buttonType.Escape,null);

			// 召還結果モデルを落とす。
			Singleton <DataBase>.Instance.SetModel<SummonResultModel>( null );

			// もし通常召喚の場合 //
			Singleton<PageSwitchManager>.Instance.SwitchPage(
				"summon_effect_page", 
				PageSwitchManager.Effect.Loading, 
				PageSwitchManager.LoadType.Clean, 
				new SummonEffectPagePretask(summonId, summonNum)
				);

			Popup.SetActive( false );

			if (NetUICon != null)
				NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
		}
	}

	public void OnUnitPresentPopupCancelButtonClicked ()
	{
		UnitPresentPopup.SetActive (false);

		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);

		StartPage (true);
	}

	private void OnReceiveMedalShopTradeResult(MedalShopTradeResultRes res)
	{
		// The popup is reused as a result dialog showing only the return button;
		// PopupCancelProcess restores the OK and cancel buttons when it closes.
		Popup.SetActive(true);

		PopupOKButton.SetActive(false);
		PopupCancelButton.SetActive(false);
		PopupReturnButton.SetActive(true);

		if (res.header.IsSuccess ()) {
			// Flurry event
			FlurryManager.Instance.LogEvent("Exchange Medal");

			// ユニット交換の場合ユニット最新情報を取得させる
			if( 0 != res.medalShopTradeResult.addUnitDetail.unitDataId ){
				Singleton<DataBase> .Instance. GetModel<UnitListModel>().needGetApi = true;
			}

			Singleton<DataBase> .Instance. SetModel<MedalShopTradeResultModel>( res.medalShopTradeResult );
			Singleton<DataBase> .Instance. SetModel<UserDataModel>( res.medalShopTradeResult.userData );

			PopupContent.text = UILabelUtility.ReplaceNewLine(res.medalShopTradeResult.info, "nl");
			TitleLabel.text = Daldatra.Localization.getText("text_exchange_confirm");

			// Stores the medal URL with the trade's tab, so the reload on return goes back to the
			// same medal tab.
			WebviewLoader.Url = WebviewConfig.SUMMON_URL_MEDAL + "?tab=" + medal_tab;

			// 召喚石残高を更新 //
			SummonStoneLabel.text = string.Format (Daldatra.Localization.getText ("msg_present_stone_count"), res.medalShopTradeResult.userData.coin);
			// メダルカウントを更新 //
			MedalLabel.text = string.Format (Daldatra.Localization.getText ("msg_present_medal_bount"), res.medalShopTradeResult.userData.medal);
			// ガチャポイントのカウントを更新 //
			SummonPointLabel.text = string.Format ("[ffd11b]{0}[-]", res.medalShopTradeResult.userData.gachaPoint);
			// ユニット残高を更新 //
			UnitLabel.text = string.Format ("[ffd11b]{0}[-]/{1}", res.medalShopTradeResult.userData.unitCount, res.medalShopTradeResult.userData.maxUnit);
		} else {
			Debug.LogWarning("server error: " + "[" + res.header.status + "]" + res.header.errorMessage);
			PopupContent.text = res.header.errorMessage;
			TitleLabel.text = Daldatra.Localization.getText ("text_exchange_confirm");
		}

		// Whether or not the trade succeeded, input stays confined to the popup until it is
		// closed.
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
	}

	public void OnPopupCancelButtonClicked ()
	{
		PopupCancelProcess ();
	}

	public void OnPopupBackgroundLayerClicked ()
	{
		PopupCancelProcess ();
	}

	private void PopupCancelProcess ()
	{
		// Shared by the cancel, return and background handlers: a pending trade is dropped, the
		// web view and input come back, the button set is reset, and the last URL is reloaded.
		doType = ExecType.Summon;

		Popup.SetActive( false );

		if (NetUICon != null) {
			NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
		}

		if(NGUICamera != null ){
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);

		PopupReturnButton.SetActive(false);
		PopupOKButton.SetActive(true);
		PopupCancelButton.SetActive(true);
		WebviewLoader.LoadURL(WebviewLoader.Url);
	}

	public void OnPopupErrorCloseButtonClicked ()
	{
		// Closing the error popup restores input and restarts the web view with a reload.
		PopupError.SetActive (false);

		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);

		StartPage (true);
	}

	//=============================================================
	// サーバーリクエスト処理
	//=============================================================

	public void ConfirmSummon ()
	{
		// Runs one frame after ExecuteSummonStart has set PopupContent; it hides the web view,
		// confines input to the popup, sets the title, and sends Escape to the cancel path.
		Singleton<SoundManager>.Instance.PlaySE("push01");

		// Webビューへ描画機構の崩壊防止 //
		if (NetUICon != null) {
			NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
		}

		// クリック範囲を現在のポップアップに限定 //
		if ( NGUICamera != null ) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		}

		// フッターのクリック適用範囲をLayer:Topのみに制限 //
		FooterMenuUtility.SetFooterMenuLayer( Config.LAYER_DEFAULT );

		// ポップアップ表示 //
		Popup.SetActive( true );

		TitleLabel.text  = Daldatra.Localization.getText( "text_15_1807" );
		
		RegistNativeButton( Popup, NativeButtonUtility.buttonType.Escape, OnPopupCancelButtonClicked );

	}

	public void ExecuteMedalTradeStart( JSONObject data )
	{
		// The item name arrives as Base64 of UTF-8 bytes; malformed Base64 makes FromBase64String
		// throw a FormatException, so nothing after that line runs.
		medalShopMstId = data.GetInt("medal_shop_mst_id");
		medalShopTradeNum = data.GetInt("medal_shop_trade_num");
		useMedalNum = data.GetInt("use_medal_num");
		medal_tab = data.GetString("tab");
		medalShopMstName = System.Text.Encoding.UTF8.GetString( System.Convert.FromBase64String( data.GetString("medal_shop_mst_name") ) );

		// スタミナ回復は特殊
		if (medalShopMstId == 4) {
			if (Singleton<CoroutineUtility>.Instance != null) {
				// Deferred by one frame; if the CoroutineUtility instance is null, no window
				// opens.
				Singleton<CoroutineUtility>.Instance.WaitOneFrame(() => {
					ShowAPResetWindow();
				});
			}
		} else {

			doType = ExecType.MedalShop;

			TitleLabel.text  = Daldatra.Localization.getText( "text_exchange_confirm" );
			// The message is filled with the item name, the medal count and a newline.
			PopupContent.text = string.Format(Daldatra.Localization.getText("msg_confirm_medal_exchange"), medalShopMstName, useMedalNum, Environment.NewLine);

			if (Singleton<CoroutineUtility>.Instance != null) {
				Singleton<CoroutineUtility>.Instance.WaitOneFrame(() => {
					ConfirmTradeMedal();
				});
			}
		}
	}
	public void ConfirmTradeMedal ()
	{
		// Shows the confirm popup for a medal trade; OK then goes to the trade path, because
		// doType was set to MedalShop.
		Popup.SetActive(true);

		RegistNativeButton( Popup, NativeButtonUtility.buttonType.Escape, OnPopupCancelButtonClicked );

		// Webビューへ描画機構の崩壊防止 //
		if (NetUICon != null) {
			NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
		}
		
		if (NGUICamera != null ) {
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		}
		FooterMenuUtility.SetFooterMenuLayer( Config.LAYER_DEFAULT );
	}

	public void ExecuteSummonStart ( JSONObject data )
	{
		// Reads the summon id, count, price and can_exec flag from the web view's data before
		// choosing a message.
		summonId = data.GetInt( "summon_mst_id" );
		summonNum = data.GetInt ( "num" );
		summonPrice = data.GetInt ( "price" );
		summonCanExec = data.GetBoolean ( "can_exec" );

		string typeString = data.GetString( "type" );

		// Rare and RareX10 use the stone wording and Normal and NormalX10 the point wording, so
		// "normalX10" with price 50 shows the point text with "50". An unknown type leaves type
		// and PopupContent as they were, but the confirm popup still opens.
		switch (typeString) {
		case "rare":
			type = SummonType.Rare;
			PopupContent.text = string.Format(Daldatra.Localization.getText("msg_confirm_amount") , Daldatra.Localization.getText("text_summon_stone") , data.GetInt ( "price" ).ToString() , Daldatra.Localization.getText("text_stone_counter"), System.Environment.NewLine);
			break;
		case "rareX10":
			type = SummonType.RareX10;
			PopupContent.text = string.Format(Daldatra.Localization.getText("msg_confirm_amount") , Daldatra.Localization.getText("text_summon_stone") , data.GetInt ( "price" ).ToString() , Daldatra.Localization.getText("text_stone_counter"), System.Environment.NewLine);
			break;
		case "normal":
			type = SummonType.Normal;
			PopupContent.text = string.Format(Daldatra.Localization.getText("msg_confirm_amount") , Daldatra.Localization.getText("text_summon_point") , data.GetInt ( "price" ).ToString() , Daldatra.Localization.getText("text_prefab_23"),  System.Environment.NewLine);
			break;
		case "normalX10":
			type = SummonType.NormalX10;
			PopupContent.text = string.Format(Daldatra.Localization.getText("msg_confirm_amount") , Daldatra.Localization.getText("text_summon_point") , data.GetInt ( "price" ).ToString() , Daldatra.Localization.getText("text_prefab_23"),  System.Environment.NewLine);
			break;
		case "medal":
			type = SummonType.Medal;
			string medalPriceString = data.GetInt ( "price" ).ToString();
			PopupContent.text = string.Format(Daldatra.Localization.getText("msg_confirm_medal_amount") , medalPriceString, System.Environment.NewLine);
			break;
		default:
			break;
		}

		if (Singleton<CoroutineUtility>.Instance != null) {
			Singleton<CoroutineUtility>.Instance.WaitOneFrame(() => {
				ConfirmSummon();
			});
		}
	}

	public void OnShopButtonClicked()
	{
		// Webビューへ描画機構の崩壊防止 //
		if (NetUICon != null) {
			// The web view is hidden and the NGUI camera object turned off before the clean switch
			// to the shop page.
			NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
		}

		this.NGUICamera.gameObject.SetActive(false);

		// 目玉クリック後 ショップへ
		Singleton<PageSwitchManager> .Instance. SwitchPage(
			"shop_top_page", 
			PageSwitchManager.Effect.Loading, 
			PageSwitchManager.LoadType.Clean, 
			new ShopTopPagePretask(1)
			);
	}

	/// <summary>
	/// Escape on Popup leads here: the web view and NGUI camera are turned off, then the home page
	/// is loaded clean.
	/// </summary>
	public void OnBackButtonClicked ()
	{
		// Webビューへ描画機構の崩壊防止 //
		if (NetUICon != null) {
			NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, false);
		}
		
		this.NGUICamera.gameObject.SetActive(false);

		// webでの処理からホーム画面に描き直す //
		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"home_page",
			PageSwitchManager.Effect.Loading,
			PageSwitchManager.LoadType.Clean,
			new HomePagePretask (true)
			);	
	}

	//============================================
	// 水平ローテションパネル
	//============================================
	// 選択項目追加処理
	public void RegistRotationPanelContent (int id)
	{
	}
	
	// 選択時処理
	public void OnRotationPanelContentSelected ( GameObject sender )
	{
		// The sender must carry UIRotationPanelContent and FieldIconBaseController; its FieldId is
		// stored, and the web view is reloaded. On tab 2, FieldId 9 gives the event URL with
		// "?id=9".
		UIRotationPanelContent panel = sender.GetComponent<UIRotationPanelContent>() ;

		if(null == panel){
			return;
		}

		// パラメータ取得
		SummonTopPageParamModel model = Singleton<DataBase> .Instance. GetModel<SummonTopPageParamModel>();	

		// ロケーションパネルの初期化と取得 //
		model.RotationPanelContentFieldId	= sender.GetComponent<FieldIconBaseController>().FieldId;
		Singleton<DataBase>.Instance.SetModel<SummonTopPageParamModel>(model);

		// ロードURLの整理 //
		WebviewLoader.LoadURL(this.createUrl());
	}
	
	// 非選択時処理
	public void OnRotationPanelContentUnSelected ( GameObject sender )
	{

	}

	//=============================================
	// APリセット
	//=============================================
	
	// ウィンドウを表示
	public void ShowAPResetWindow ()
	{
		// AP reset asks twice: APLabel1 is shown first and APLabel2 after the first OK.
		this.APResetPopup.SetActive (true);
		APLabel1.gameObject.SetActive (true);
		APLabel2.gameObject.SetActive (false);
		// Webビューの機構崩壊の防止 //
		if (NetUICon != null) {
			NetUICon.SetNetUIActive (NetUIController.NetUIType.Webview_Type, false);
		}
		
		// ポップの内容をクリックする //
		if (NGUICamera != null ) {
			NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		}
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
	}
	
	public void OnAPResetOKButtonClicked ()
	{
		// The first OK only swaps the labels; the second OK sends the reset request.
		if (APLabel1.gameObject.activeSelf) {
			APLabel1.gameObject.SetActive (false);
			APLabel2.gameObject.SetActive (true);
		} else {
			this.ResetAP ();	
		}
	}
	
	// リセット実行
	public void ResetAP ()
	{
		int ts = DateTimeUtility.GetUnixTimeStampNow ();
		string urlString = string.Format ("/item/tradeAPReset?ts={0}", ts);
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<MedalShopTradeResultRes> (urlString, OnReceiveAPResetTradeResult);
		// OnReceiveAPResetTradeResult handles the response, and OntradeAPResetFinish is passed as
		// the completion callback that leaves this page.
		Singleton<BasicConnectionUtility>.Instance.StartConnection (api, this.OntradeAPResetFinish, PageSwitchManager.Effect.None);
	}
	
	private void OnReceiveAPResetTradeResult (MedalShopTradeResultRes res)
	{
		if (res.header.IsSuccess ()) {
			APResetPopup.SetActive (false);
		} else {
			Debug.LogWarning ("server error: " + "[" + res.header.status + "]" + res.header.errorMessage);
		}
	}
	
	private void OntradeAPResetFinish ()
	{
		// スタミナが回復するのでモデルを削除してパンテグラム書直 //
		Singleton<DataBase>.Instance.DeleteModel<UserDataModel> ();

		// パンテグラムページへ移動は必須（体力の復元）であるので、強制的に移動 //
		PentagramPageController.PageSettings = 3;
		// Static settings for the pentagram page are written before the clean switch.
		PentagramPageController.pentagramBGMToPlay = 0;
		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"pentagram_page", 	
			PageSwitchManager.Effect.Loading, 
			PageSwitchManager.LoadType.Clean, 
			new PentagramPagePretask()
			);
	}

	// キャンセル
	public void OnAPResetCancelButtonClicked ()
	{
		// Closes the AP window, brings back the web view and input, and reloads the last URL.
		APResetPopup.SetActive (false);
		
		if (NetUICon != null) {
			NetUICon.SetNetUIActive (NetUIController.NetUIType.Webview_Type, true);
		}
		
		if (NGUICamera != null) {
			NGUICamera.GetComponent<UICamera> ().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		}
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
		
		// Webビューを再描画させる
		WebviewLoader.LoadURL (WebviewLoader.Url);
	}
	
	//============================================
	// URL生成
	//============================================
	private string createUrl ()
	{
		// Tab 2 gives the event URL for FieldId 9 or above and the area URL below that, for
		// example FieldId 5 gives the area URL with "?id=5". Tab 3 gives the normal URL and tab 4
		// the medal URL. Any other ButtonId returns an empty string.
		string returnUrl = string.Empty;

		// パラメータ取得
		SummonTopPageParamModel model = Singleton<DataBase> .Instance. GetModel<SummonTopPageParamModel>();	
		switch (model.ButtonId) {
		case 2:
			// 全世界召喚の場合の特別処理
			if (model.RotationPanelContentFieldId >= 9) {
				returnUrl = string.Format ("{0}?id={1}", WebviewConfig.SUMMON_URL_EVENT, model.RotationPanelContentFieldId);
			} else {
				returnUrl = string.Format ("{0}?id={1}", WebviewConfig.SUMMON_URL_AREA, model.RotationPanelContentFieldId);
			}
			break;
		case 3:
			returnUrl = WebviewConfig.SUMMON_URL_NORMAL;
			break;
		case 4:
			returnUrl = WebviewConfig.SUMMON_URL_MEDAL;
			break;
		default:
			break;
		}
		
		return returnUrl;
	}
	/// <summary>ローディング開始時処理</summary>
	private void WebviewStartLoading()
	{
		// Blocks all NGUI input and lowers the footer while the web view loads.
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;		
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_DEFAULT);
	}
	
	/// <summary>ローディング完了時処理</summary>
	private void WebviewFinishLoading()
	{
		// Restores normal input on the page and the footer once the load finishes.
		NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		FooterMenuUtility.SetFooterMenuLayer (Config.LAYER_FOOTERMENU);
	}

	//----------
	// リトライ召喚対策として、1秒後にToggleコンポネントを有効にする
	//----------
	private IEnumerator SwitchToggleComponentStatusDelay ( bool status)
	{
		// Started by name in OnEnable right after the toggles are disabled, so they come back on
		// one second after the page appears.
		yield return new WaitForSeconds(1.0f);

		this.SwitchToggleComponentStatus( status );
	}

	/// <summary>
	/// Each of the four buttons must carry a UIToggle; if any lacks one, GetComponent returns null
	/// and this throws a NullReferenceException.
	/// </summary>
	private void SwitchToggleComponentStatus(bool status){
		this.Button1.GetComponent<UIToggle>().enabled = status;
		this.Button2.GetComponent<UIToggle>().enabled = status;
		this.Button3.GetComponent<UIToggle>().enabled = status;
		this.Button4.GetComponent<UIToggle>().enabled = status;
	}

}
