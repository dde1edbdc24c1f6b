/*
 * Offers a friend request to the battle partner after a quest. Awake wires the buttons, fills the
 * confirm popup from BattlePartnerModel, loads the leader's icon texture, and opens input after
 * one second. OK sends /friend/apply_friend and shows the outcome in the result popup, while
 * cancel or back blocks input and goes to the next step. OK and cancel do nothing until the
 * texture has loaded. The step is skipped without partner data or in PvP and Tower battles.
 */
using UnityEngine;
using System.Collections;
using Daldatra;

public class QuestResultFriendApllyController : QuestResultStepController {
	
	// プロフィール確認ポップアップ
	public GameObject ConfirmPopupPanel;//レイアウト
	public GameObject ConfirmOKButton;//決定ボタン
	public GameObject ConfirmCancelButton;//キャンセルボタン
	public UITexture ConfirmUnitTexture;//リーダーユニットのテクスチャ
	public UILabel ConfirmNameLabel;//プレイヤー名ラベル
	public UILabel ConfirmUserRankLabel;//ユーザーランクラベル
	public UILabel COnfirmLastLoginLabel;//ログイン時刻ラベル
	public GameObject UnitInfo;//ユニットのwindow表示
	public GameObject UnitBase;//ユニット情報格納用プレハブ

	// 完了しましたポップアップ
	public GameObject ResultPopupPanel;
	public GameObject ResultBackButton;
	public UILabel ResultTitle;
	public UILabel ResultMess;

	private BattlePartnerModel partnerUserData;
	private NetUIController NetUICon;
	
	private bool textureDownloadFinished = false;

	#region implemented abstract members of QuestResultStepController
	public override bool IsSkip() {
		bool isSkip = false;

		BattlePartnerModel battlePartner = DataBase.Instance.GetModel<BattlePartnerModel>();
		if( battlePartner == null) isSkip = true;

		var battleSelectedModel = BattleSelectedModel.Get ();
		if (battleSelectedModel.battleType == BattleType.Pvp ||
		    battleSelectedModel.battleType == BattleType.Tower) {
			isSkip = true;
		}

		// A step that will be shown clears the result page's quick skip state.
		if(isSkip == false) resultPageController.SendMessage("SetQuickSkipState", false, SendMessageOptions.DontRequireReceiver);
		
		return isSkip;
	}
	#endregion

	// Use this for initialization
	void Awake () {
		
		// ResultBackButton is registered only when both confirm buttons exist.
		if(ConfirmOKButton != null && ConfirmCancelButton != null) {
			RegistUIButton(ConfirmOKButton, "OnConfirmOKButtonClicked");
			RegistUIButton(ConfirmCancelButton, "OnConfirmCancelButtonClicked");
			RegistUIButton(ResultBackButton, "OnResultBackButtonClicked");
		}

		Init();

		StartCoroutine (EnableCamera());
	}

	void OnEnable() {
		if(NetUICon == null) NetUICon = FindObjectOfType<NetUIController>();
	}
	
	void Update() {

		// Every frame, input is blocked while NetUIController shows its error popup and is opened
		// on the popup and default layers otherwise.
		if(NetUICon.ErrorPopUpState()) {
			resultPageController. NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		} else {
			resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;
			
		}
	}

	IEnumerator EnableCamera() {
		yield return new WaitForSeconds(1.0f);
		// Opens input one second after Awake, if the result page has a camera set.
		if (resultPageController.NGUICamera != null) {
			resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;
		}
	}
	
	void Init() {

		partnerUserData = DataBase.Instance.GetModel<BattlePartnerModel>();
		
		if(partnerUserData != null) {
			
			COnfirmLastLoginLabel.text = partnerUserData.lastOnline;
			ConfirmNameLabel.text = partnerUserData.userData.name;
			ConfirmUserRankLabel.text = partnerUserData.userData.level.ToString();
			
			GameObject model = NGUITools.AddChild(UnitInfo, UnitBase);
			UnitBaseController ub = model.GetComponent<UnitBaseController>();
			if(ub != null) {
			
				// The unit view stays hidden until the icon texture has loaded;
				// OnTextureSownloadFinished then shows and initializes it.
				ub.gameObject.SetActive(false);

				// Queues the leader unit's img name plus .png from unit/icon and starts loading
				// it.
				BackgroundLoader.AddTexture("unit/icon", partnerUserData.leaderUnit.img + ".png", false);
				BackgroundLoader.StartLoad(delegate() {
					OnTextureSownloadFinished(ub);
				});
			}
		} else {
			// Without partner data, the result popup shows an error in place of the confirm popup.
			ConfirmPopupPanel.SetActive(false);
			ResultPopupPanel.SetActive(true);
			ResultTitle.text = Daldatra.Localization.getText("text_freind_error");
			ResultMess.text = Daldatra.Localization.getText("msg_partner_data_error");
		}
	}

	void OnTextureSownloadFinished(UnitBaseController ub) {

		ub.gameObject.SetActive(true);
		ub.PartyModel = partnerUserData.leaderUnit;
		ub.Init();
		textureDownloadFinished = true;
	}

	
	void OnConfirmOKButtonClicked() {

		// Ignored until the leader texture has loaded. After that, both confirm colliders are
		// disabled, so the request goes out once.
		if(!textureDownloadFinished)	return;
		
		ConfirmOKButton.GetComponent<BoxCollider>().enabled = false;
		ConfirmCancelButton.GetComponent<BoxCollider>().enabled = false;
		
		int userId = partnerUserData.userData.uid;
		MsgPackDataAPI dataApi = MsgPackDataAPI.CreateConnection<EmptyRes>("/friend/apply_friend?friend_uid=" + userId, OnReceiveFriendActionResult);
		BasicConnectionUtility.Instance.StartConnection(dataApi, null, PageSwitchManager.Effect.InPageLoading);
		
	}
	
	/// <summary>
	/// Either outcome switches to the result popup; on failure, the server's error message is shown
	/// as it arrives.
	/// </summary>
	void OnReceiveFriendActionResult(EmptyRes res) {
		ConfirmPopupPanel.SetActive(false);
		ResultPopupPanel.SetActive(true);

		if(res.header.IsSuccess()) {
			ResultTitle.text = Daldatra.Localization.getText("text_apply_done");
			ResultMess.text = Daldatra.Localization.getText("msg_friend_applied");
		} else {
			string _error_message = res.header.errorMessage;
			ResultTitle.text = Daldatra.Localization.getText("text_apply_error");
			ResultMess.text = _error_message;
		}
	}
	
	void OnResultBackButtonClicked() {
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		this.GoNext();
	}
	
	
	
	void OnConfirmCancelButtonClicked() {

		// Same texture guard as OK; then input is blocked and the step ends without sending a
		// request.
		if(!textureDownloadFinished)	return;
		
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		this.GoNext();
	}
}
