/*
 * Shows the user's pentagram page: each enable loads the pentagram and user models from the
 * DataBase singleton, fills the attribute labels and sliders, lights the limit-ring backgrounds,
 * then builds one ability node per ability under its area root and links the nodes with lines.
 * Clicking a node opens a popup describing it, and confirming sends a processAbility request. On
 * success the page requests user and pentagram-top data again, stores them, and rebuilds
 * everything through Init. Each popup or help view sets the pentagram camera's event mask to block
 * taps and rebinds the native Escape button, and closing it restores both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Daldatra;
using UnityEngine;

public class PentagramPageController : UIControllerBase {

	public const int DEFAULT_SETTINGS = 0;
	public const int MENU_SETTINGS = 1;
	public const int HOME_SETTINGS = 2;
	public const int SUMMON_SETTINGS = 3;

	public GameObject PentagramCamera;
	public GameObject FrontCamera;
	public UIPanel MainPanel;

	public GameObject PopupPanel;
	public GameObject PopupYesButton;
	public GameObject PopupNoButton;
	public GameObject PopupOKButton;
	public UILabel AbilityCondition;
	public UILabel AbilityEffect;
	public UILabel AbilityName;
	public UILabel CannotLabel;
	public UILabel APLabel;
	public UILabel ErrorMsg;

	public GameObject HelpButton;
	public GameObject HelpPopup;
	public GameObject HelpCancelButton;
	public GameObject HelpCommonButton;
	public GameObject HelpMovieButton;

	public GameObject APResetPopup;
	public GameObject APResetOKButton;

	public GameObject ReturnButton;

	public GameObject[] Parts;
	public GameObject[] Effects;
	public GameObject[] AbilityRoots;

	public GameObject PentagramBase;
	public GameObject LineBase;
	public UISlider[] Sliders;
	public UILabel[] AttributLabel;

	public UILabel UserName;
	public UILabel UserRank;
	public UILabel UserAP;

	[HideInInspector]
	public NetUIController NetUICon = null;

	/// <summary>
	/// Both models are re-read from the DataBase on every Init, so they always reflect the latest
	/// stored server data.
	/// </summary>
	private PentagramTopModel pentagram;
	private UserDataModel userdata;
	/// <summary>
	/// Slider fill per attribute level: level 1 uses index 0, so level 3 gives 0.27 and level 15
	/// gives 1.0; level 0 or below is shown as empty in showSliders.
	/// </summary>
	private float[] sliderNum = {
		0.16F,
		0.22F,
		0.27F,
		0.33F,
		0.38F,
		0.44F,
		0.50F,
		0.55F,
		0.6F,
		0.65F,
		0.72F,
		0.78F,
		0.84F,
		0.88F,
		1.0F
	};
	/// <summary>
	/// Keyed by abilityMstId. createLine uses it to find prerequisite abilities, and
	/// OnAbilityClicked uses it to name them.
	/// </summary>
	private Dictionary<int, UserAbilityDetailModel> abilityDic = new Dictionary<int, UserAbilityDetailModel>();
	/// <summary>
	/// Start points for proficiency-condition lines, keyed by the condition's value (1 to 15) and
	/// filled once in Awake by initDic.
	/// </summary>
	private Dictionary<int, Vector3> attributeDic = new Dictionary<int, Vector3>();
	/// <summary>
	/// Ring open flags keyed by limitRingMstId. showBackground fills it, and CheckInOpenArea reads
	/// it.
	/// </summary>
	private Dictionary<int, bool> ringDic = new Dictionary<int, bool>();
	/// <summary>
	/// Keyed by abilityMstId so a processAbility response can refresh the matching node in place.
	/// </summary>
	private Dictionary<int, GameObject> abilityGameObjectDic = new Dictionary<int, GameObject>();
	/// <summary>
	/// Indexed by conditionType - 1 for proficiency conditions, which are types 1 to 5.
	/// </summary>
	private string[] attributeString = {
		Localization.getText("text_title_fire"),
		Localization.getText("text_1577"),
		Localization.getText("text_1578"),
		Localization.getText("text_1579"),
		Localization.getText("text_1580")
	};
	/// <summary>
	/// Static, so it survives the page being disabled. OnReturnButtonClicked picks its destination
	/// from it and then resets it to DEFAULT_SETTINGS.
	/// </summary>
	public static int PageSettings = DEFAULT_SETTINGS;
	/// <summary>
	/// userAbilityDataId of the ability whose popup was last opened; the Yes button sends it.
	/// </summary>
	private int tempId = 0;
	public static int pentagramBGMToPlay = 0;

	void Awake()
	{
		if (MainPanel != null)
		{
			// Integer arithmetic truncates the width: a 1920x1080 screen gives 1920*640/1080 =
			// 1137, and 1136x640 gives 1136. Update recomputes this every frame in floats.
			MainPanel.clipRange = new Vector4 (MainPanel.clipRange.x, MainPanel.clipRange.y,
				(float)(Screen.width * 640 / Screen.height), 640.0f);
		}

		if (ReturnButton != null)
		{
			RegistUIButton( ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick );
		}

		if (PopupYesButton != null)
		{
			RegistUIButton( PopupYesButton, "OnPopupYesButtonClicked", UIButtonMessage.Trigger.OnClick );
		}

		if (PopupNoButton != null)
		{
			RegistUIButton( PopupNoButton, "OnPopupNoButtonClicked", UIButtonMessage.Trigger.OnClick );
		}

		if (HelpButton != null)
		{
			RegistUIButton( HelpButton,"OnHelpButtonClicked", UIButtonMessage.Trigger.OnClick );
		}
		if (HelpCancelButton != null)
		{
			RegistUIButton( HelpCancelButton,"OnHelpCancelButtonClicked", UIButtonMessage.Trigger.OnClick );
		}
		if (HelpCommonButton != null)
		{
			RegistUIButton( HelpCommonButton,"OnHelpCommonButtonClicked", UIButtonMessage.Trigger.OnClick );
		}
		if (HelpMovieButton != null)
		{
			RegistUIButton( HelpMovieButton,"OnHelpMovieButtonClicked", UIButtonMessage.Trigger.OnClick );
		}

		if (PopupOKButton != null)
		{
			RegistUIButton( PopupOKButton, "OnPopupOKButtonClicked", UIButtonMessage.Trigger.OnClick );
		}

		if (APResetOKButton != null)
		{
			RegistUIButton( APResetOKButton, "OnAPResetOKButtonClicked", UIButtonMessage.Trigger.OnClick );
		}

		// Runs once per component lifetime because the Add calls would throw on duplicate keys if
		// repeated.
		initDic();
	}

	void Start()
	{
		if (NetUICon == null)
		{
			NetUICon = FindObjectOfType<NetUIController>();

		}
	}

	void Update() {
		// 動的に画面幅に合わせる
		MainPanel.clipRange = new Vector4 (MainPanel.clipRange.x, MainPanel.clipRange.y,
			Screen.width * 640.0f * PentagramCamera.camera.orthographicSize / Screen.height, 640.0f * PentagramCamera.camera.orthographicSize);
	}

	void OnEnable()
	{
		SetAtlasTexture(false);
		SetLabelText(false);

		Init();

		// Escape on the page itself behaves like the return button until a popup takes it over.
		RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);

		string lastPage = PageRoot.PeekHistory();
		// Arriving from the summon page opens the AP reset notice over the pentagram.
		if(lastPage!=null && lastPage.Equals("summon_top_page"))
		{
			ShowAPResetPopup();
		}
	}

	private void Init()
	{
		pentagram = Singleton<DataBase>.Instance.GetModel<PentagramTopModel>();
		userdata = Singleton<DataBase>.Instance.GetModel<UserDataModel>();

		// If either model is missing, the previous nodes and lines are left untouched.
		if (pentagram != null && userdata != null)
		{
			showStatus();
			// Must run before showBackground, because it empties ringDic, which showBackground
			// then refills.
			clearAbility();

			// The line template is activated only while lines are cloned from it, so the clones
			// made by NGUITools.AddChild start active; the template itself is hidden again
			// afterwards.
			LineBase.SetActive(true);

			showBackground();
			showSliders();
			// createAbility needs ringDic already filled by showBackground, because
			// CheckInOpenArea reads it.
			createAbility();

			LineBase.SetActive(false);
		}
	}

	/**
	 * リミットリングと背景画像の表示
	 */
	private void showBackground()
	{
		foreach (UserLimitRingModel ring in pentagram.userLimitRingList) {
			// Any duplicate limitRingMstId would make Add throw. Only status 1 counts as open
			// here, while the branch below lights the ring for any nonzero status.
			ringDic.Add(ring.limitRingMstId, ring.status == 1 ? true : false);

			// The tens digit selects the part and the units digit selects the circle: id 23 gives
			// Parts[2] and child "Sprite_bg_on3", and if lit it scales Effects[2] to 100.
			int parts = ring.limitRingMstId / 10;
			int circle = ring.limitRingMstId % 10;

			if(ring.status == 0)
			{
				Parts[parts].transform.FindChild("Sprite_bg_on"+circle).gameObject.SetActive(false);
			}
			else
			{
				Parts[parts].transform.FindChild("Sprite_bg_on"+circle).gameObject.SetActive(true);

				if(circle==1)
				{
					Effects[parts].transform.localScale = new Vector3(40f, 40f, 0f);
				}
				else if(circle==2)
				{
					Effects[parts].transform.localScale = new Vector3(70f, 70f, 0f);
				}
				else if(circle==3)
				{
					Effects[parts].transform.localScale = new Vector3(100f, 100f, 0f);
				}
			}
		}
	}

	/**
	 * 文言の削除
	 */
	private void clearAbility()
	{
		foreach(GameObject abilityRoot in AbilityRoots)
		{
			foreach (Transform aChild in abilityRoot.transform) {
				// Destroy is deferred to the end of the frame, so DetachChildren below removes the
				// old nodes from the hierarchy at once and keeps them apart from the new children
				// Init adds in the same frame.
				Destroy(aChild.gameObject);
			}
			abilityRoot.transform.DetachChildren();
		}
		abilityDic.Clear();
		ringDic.Clear();
		abilityGameObjectDic.Clear();
	}
	
	/** 
	 * 文言の追加
	 */
	private void createAbility()
	{
		// First pass: every node is created and registered in abilityDic before any line is drawn,
		// because prerequisite lines look up other abilities there.
		foreach (UserAbilityDetailModel ability in pentagram.userAbilityDetailList) {

			// area is 1-based, so area 1 goes under AbilityRoots[0].
			GameObject baseObject = NGUITools.AddChild(AbilityRoots[ability.area-1], PentagramBase);
			baseObject.GetComponent<PentagramBaseController>().model = ability;

			if (!CheckInOpenArea(ability)) {
				// Must be set before Init so the node is built in its dimmed state.
				baseObject.GetComponent<PentagramBaseController>().black = true;
			}
			baseObject.GetComponent<PentagramBaseController>().Init();
			RegistUIButton(baseObject, "OnAbilityClicked", UIButtonMessage.Trigger.OnClick);

			// A repeated abilityMstId would make either Add throw.
			abilityGameObjectDic.Add(ability.abilityMstId, baseObject);
			abilityDic.Add (ability.abilityMstId, ability);
		}

		// Second pass draws the lines, dimmed for nodes outside an opened ring.
		foreach (UserAbilityDetailModel ability in pentagram.userAbilityDetailList) {
			if (CheckInOpenArea(ability)) {
				createLine(ability);
			} else {
				createLine (ability, true);
			}
		}
	}
	
	/**
	 * 線の追加
	 */
	private void createLine(UserAbilityDetailModel ability, bool black = false)
	{
		if(ability.abilityConditionList != null)
		{
			foreach (AbilityConditionDetailModel condition in ability.abilityConditionList)
			{
				Vector3 parentPos = Vector3.zero;

				// Types 1 to 5 start the line at a fixed attributeDic point. Type 6 starts it at
				// the prerequisite ability's node. Any other type leaves the start at local (0,0).
				if(condition.conditionType<=5)//習熟度
				{
					// && binds tighter than ||. Ids 8, 16, 24, 32 and 40 never get proficiency
					// lines, and ids above 40 skip them only when they have two or more
					// conditions.
					if(ability.abilityConditionList.Length>= 2 && ability.abilityMstId > 40 
					   || ability.abilityMstId == 8
					   || ability.abilityMstId == 16
					   || ability.abilityMstId == 24
					   || ability.abilityMstId == 32
					   || ability.abilityMstId == 40)
					{
						continue;
					}

					// An unknown value leaves parentPos at (0,0).
					attributeDic.TryGetValue(condition.conditionValue, out parentPos);

					// The table holds right-side points only, so nodes with negative x mirror
					// them. For x == 0 the point is mirrored when area >= conditionType, except
					// area 5 with type 1: area 3 with type 2 mirrors, while area 1 with type 2
					// does not.
					if(ability.positionx<0)
					{
						parentPos = new Vector3(parentPos.x*-1, parentPos.y, 0);
					}
					else if(ability.positionx==0)
					{
						if(ability.area>=condition.conditionType)
						{
							if(ability.area==5 && condition.conditionType==1)
							{
							}
							else
							{
								parentPos = new Vector3(parentPos.x*-1, parentPos.y, 0);
							}
						}
					}
				}
				else if(condition.conditionType==6)//条件
				{
					// The mirror of the proficiency rule: among nodes with two or more conditions,
					// ids up to 40 other than 8, 16, 24, 32 and 40 draw only their proficiency
					// lines.
					if(ability.abilityConditionList.Length>= 2 && ability.abilityMstId <= 40
					   && ability.abilityMstId != 8
					   && ability.abilityMstId != 16
					   && ability.abilityMstId != 24
					   && ability.abilityMstId != 32
					   && ability.abilityMstId != 40)
					{
						continue;
					}

					UserAbilityDetailModel preAbility = null;
					abilityDic.TryGetValue(condition.conditionValue, out preAbility);
					// A prerequisite that is not in abilityDic leaves the line starting at (0,0).
					if(preAbility != null)
					{
						parentPos = new Vector3((float)preAbility.positionx, (float)preAbility.positiony, 0);
					}
				}

				Vector3 currentPos = new Vector3((float)ability.positionx, (float)ability.positiony, 0);

				// One line is drawn per condition that passes the filters, so a node can get
				// several.
				drawOneLine(AbilityRoots[ability.area-1], parentPos, currentPos, ability.status, black);
			}
		}
	}

	private void drawOneLine(GameObject root, Vector3 from, Vector3 to, int status, bool black = false)
	{
		// ラインプレハブをインスタンス化
		GameObject lineObject = NGUITools.AddChild(root, LineBase);
		GameObject lineChild = lineObject.transform.FindChild("Sprite_Line").gameObject;

		// The sprite is centred on the midpoint, rotated to the segment's angle and stretched to
		// its length. From (0,0) to (30,40): dist is (-30,-40), width 50, midpoint (15,20). The
		// angle is about -126.9°, which looks the same as 53.1° for a straight line.
		float distX = from.x - to.x;
		float distY = from.y - to.y;

		// ラインの傾きを算出
		float tan = Mathf.Atan2(distY, distX) * Mathf.Rad2Deg;
		
		lineChild.transform.localPosition = new Vector3( (from.x + to.x)/2.0f, (from.y + to.y)/2.0f, 0 );
		lineChild.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, tan);

		UISprite sprite = lineChild.GetComponent<UISprite>();
		if (sprite != null) {
			sprite.width = (int)(Mathf.Sqrt(distX * distX + distY * distY));
		}

		// Lines take their state from the target ability's status: 0 draws "line_off", any other
		// value draws "line_new".
		if(status==0)
		{
			sprite.spriteName = "line_off";
		}
		else
		{
			sprite.spriteName = "line_new";
		}

		if(black)
		{
			sprite.color = new Color(0.2f, 0.2f, 0.2f);
		}
	}

	private void showSliders()
	{
		foreach(UserAttributeDetailModel attribute in pentagram.userAttributeData)
		{
			if(attribute.attributeLevel > 0)
			{
				// attribute is 1-based, so attribute 1 drives Sliders[0].
				Sliders[attribute.attribute-1].value = sliderNum[attribute.attributeLevel-1];
			}
			else
			{
				Sliders[attribute.attribute-1].value = 0.0f;
			}
		}
	}

	private void showStatus()
	{
		foreach(UserAttributeDetailModel attribute in pentagram.userAttributeData)
		{
			AttributLabel[attribute.attribute-1].text = "" + attribute.attributeLevel;
		}

		UserName.text = userdata.name;
		UserRank.text = string.Format(Localization.getText("text_player_rank"), userdata.level);
		// These values come from the UserDataModel read at the last Init.
		UserAP.text = " AP:" + userdata.ap;

	}

	private void initDic()
	{
		attributeDic.Add (1, new Vector3 (128, 179, 0));
		attributeDic.Add (2, new Vector3 (182, 251, 0));
		attributeDic.Add (3, new Vector3 (241, 329, 0));
		attributeDic.Add (4, new Vector3 (288, 395, 0));
		attributeDic.Add (5, new Vector3 (345, 473, 0));
		attributeDic.Add (6, new Vector3 (392, 540, 0));
		attributeDic.Add (7, new Vector3 (450, 620, 0));
		attributeDic.Add (8, new Vector3 (501, 686, 0));
		attributeDic.Add (9, new Vector3 (550, 760, 0));
		attributeDic.Add (10, new Vector3 (605, 830, 0));
		attributeDic.Add (11, new Vector3 (656, 903, 0));
		attributeDic.Add (12, new Vector3 (707, 977, 0));
		attributeDic.Add (13, new Vector3 (757, 1052, 0));
		attributeDic.Add (14, new Vector3 (818, 1124, 0));
		attributeDic.Add (15, new Vector3 (864, 1194, 0));
	}

	/**
	 * ポップアップ表示
	 */
	public void OnAbilityClicked(GameObject sender)
	{
		UserAbilityDetailModel ability = sender.GetComponent<PentagramBaseController>().model;
		AbilityName.text = ability.abilityName;
		APLabel.text = string.Format(Localization.getText("text_used_ap"), ability.abilityCostAp);
		AbilityEffect.text = string.Format(Localization.getText("text_title_effect"), ability.abilityStatement);
		AbilityCondition.text = Localization.getText("text_title_condition");
		// The "cannot" label shows only for status 0. With status 1 the popup offers Yes/No, and
		// with any other status only OK.
		CannotLabel.enabled = ability.status==0 ? true : false;

		// Kept for OnPopupYesButtonClicked, which runs after this handler returns.
		tempId = ability.userAbilityDataId;

		if (ability.abilityConditionList != null)
		{
			foreach (AbilityConditionDetailModel condition in ability.abilityConditionList)
			{
				if(condition.conditionType<=5)
				{
					// Each proficiency condition is formatted into the text built so far, passing
					// the current text, the attribute name, the value and a newline as the four
					// arguments, so lines accumulate in list order.
					AbilityCondition.text = string.Format(Localization.getText("text_proficiency"), AbilityCondition.text, attributeString[condition.conditionType-1], condition.conditionValue, Environment.NewLine);
				}
				else
				{
					UserAbilityDetailModel preAbility = null;
					abilityDic.TryGetValue(condition.conditionValue, out preAbility);
					if(preAbility != null)
					{
						// Prerequisite conditions append the named ability. Unknown ids add
						// nothing.
						AbilityCondition.text = AbilityCondition.text + preAbility.abilityName + Environment.NewLine + "       ";
					}
				}
			}
		}

		PopupYesButton.SetActive(ability.status==1 ? true : false);
		PopupNoButton.SetActive(ability.status==1 ? true : false);
		PopupOKButton.SetActive(ability.status==1 ? false : true);
		PopupPanel.SetActive(true);

		RegistNativeButton(PopupPanel, NativeButtonUtility.buttonType.Escape, OnPopupNoButtonClicked);
		// Cleared here so OnReceiveProcessAbility can tell whether an error is already shown.
		ErrorMsg.text = string.Empty;

		// Mask set to no layer so taps no longer reach the pentagram nodes behind the popup; the
		// close handlers restore the Default layer.
		PentagramCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		HelpButton.SetActive(false);
	}

	public void OnReturnButtonClicked()
	{
		// チュートリアル中のとき
		if (TutorialManager.IsFirstPentagram())
		{
			FlurryManager.Instance.LogEvent ("PentagramEnd");
			TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.PentagramEnd, (api) =>
			{
				Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
				{
					Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page",
						PageSwitchManager.Effect.Loading,
						PageSwitchManager.LoadType.Clean, new TutorialConversationPagePretask(
							TutorialManager.TutorialStatus.PentagramEnd, false)); 
				});
			});
		}
		//ページ設定に戻るとき
		else if (PageSettings == MENU_SETTINGS)
		{
			PageSettings = DEFAULT_SETTINGS;

			Singleton<PageSwitchManager>.Instance.SwitchPage("menu_top_page", 
			                                                 PageSwitchManager.Effect.Fade, 
			                                                 PageSwitchManager.LoadType.Clean, new MenuPagePretask ());
		}
		else if (PageSettings == HOME_SETTINGS)
		{
			PageSettings = DEFAULT_SETTINGS;
			
			Singleton<PageSwitchManager>.Instance.SwitchPage("home_page", 
			                                                 PageSwitchManager.Effect.Loading, 
			                                                 PageSwitchManager.LoadType.Clean, new HomePagePretask (false));
		}
		else if (PageSettings == SUMMON_SETTINGS)
		{
			PageSettings = DEFAULT_SETTINGS;

			Singleton<PageSwitchManager>.Instance.SwitchPage("summon_top_page", 
			                                                 PageSwitchManager.Effect.Loading, 
			                                                 PageSwitchManager.LoadType.Clean, new SummonTopPagePretask());
		}
		else
		{
			Singleton<PageSwitchManager>.Instance.SwitchPage("menu_playerinfo_page", 
			                                                 PageSwitchManager.Effect.Loading, 
			                                                 PageSwitchManager.LoadType.Clean, new MenuPlayerinfoPagePretask());
		}

		// Runs right after the switch request in every branch, including the tutorial one, whose
		// switch is still pending at this point.
		PageRoot.PopHistory(true);
	}

	public void OnPopupYesButtonClicked()
	{
		// Uses tempId from the last OnAbilityClicked. The reply arrives in
		// OnReceiveProcessAbility.
		string url = "/pentagram/processAbility?data_id=" + tempId;
		Debug.Log ("TempID:" + tempId);
		MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<ProcessAbilityRes>(url, OnReceiveProcessAbility);
		Singleton<APIManager>.Instance.StartConnection(api);
		
		if (NetUICon != null)
		{
			NetUICon.SetNetUIActive(NetUIController.NetUIType.InPageLoading_Type, true);
		}
	}

	private void OnReceiveProcessAbility(ProcessAbilityRes res)
	{
		if (res.header.IsSuccess())
		{
			Debug.Log("success");
			GameObject abilityObject = null;
			// The node is updated in place at once; the full rebuild waits for the /pentagram/top
			// reply.
			abilityGameObjectDic.TryGetValue(res.abilityDetail.abilityMstId, out abilityObject);
			if(abilityObject != null)
			{
				PentagramBaseController pbc = abilityObject.GetComponent<PentagramBaseController>();
				pbc.model = res.abilityDetail;
				pbc.Init ();
			}
			ErrorMsg.text = Localization.getText("msg_current_have_ability");

			MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<UserDataRes>("/user", OnReceiveUserInfo);
			MsgPackDataAPI api2 = MsgPackDataAPI.CreateConnection<PentagramTopRes>("/pentagram/top", OnReceivePentagramTop);
			// Loading UI stays up until OnReceivePentagramTop hides it. The two requests can
			// complete in either order, and each stores its own model.
			NetUICon.LoadingUI.SetActive(true);
			Singleton<APIManager>.Instance.StartConnection(api);
			Singleton<APIManager>.Instance.StartConnection(api2);
		}
		else
		{
			Debug.Log("failed");
			// Keeps a message already on screen, such as one set earlier in this popup session,
			// rather than overwriting it.
			if(ErrorMsg.text.Equals(string.Empty))
			{
				ErrorMsg.text = res.header.errorMessage;
			}
			Debug.Log("" + res.header.status);
			Debug.Log("" + res.header.errorMessage);
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}

		// Success or failure, the popup switches to an OK-only result view, reopened if it had
		// been closed.
		PopupYesButton.SetActive(false);
		PopupNoButton.SetActive(false);
		PopupOKButton.SetActive(true);

		if(!PopupPanel.activeSelf)
		{
			PopupPanel.SetActive(true);
		}
		RegistNativeButton(PopupPanel, NativeButtonUtility.buttonType.Escape, OnPopupNoButtonClicked);

		if (NetUICon != null)
		{
			NetUICon.SetNetUIActive(NetUIController.NetUIType.InPageLoading_Type, false);
		}
	}

	private void OnReceivePentagramTop(PentagramTopRes res)
	{
		NetUICon.LoadingUI.SetActive(false);
		if(res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<PentagramTopModel>(res.pentagramTop);
			// Rebuilds every node and line from the stored model; Init also re-reads whatever
			// UserDataModel is stored at that moment.
			Init ();
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	private void OnReceiveUserInfo(UserDataRes res)
	{
		if(res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<UserDataModel>(res.user);
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}

	/// <summary>
	/// Closes the popup, restores taps on the Default layer, shows help again and returns Escape to
	/// the page.
	/// </summary>
	public void OnPopupNoButtonClicked()
	{
		PopupPanel.SetActive(false);

		PentagramCamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");

		HelpButton.SetActive(true);

		RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
	}

	public void OnPopupOKButtonClicked()
	{
		PopupPanel.SetActive(false);

		PentagramCamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");

		HelpButton.SetActive(true);

		RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
	}

	public void OnHelpButtonClicked()
	{
		PentagramCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		HelpPopup.SetActive(true);

		RegistNativeButton(HelpPopup, NativeButtonUtility.buttonType.Escape, OnHelpCancelButtonClicked);
	}

	public void OnHelpCancelButtonClicked()
	{
		HelpPopup.SetActive(false);

		RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);

		PentagramCamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
	}
	
	public void OnHelpCommonButtonClicked()
	{
		HelpPopup.SetActive(false);
		
		if(NetUICon != null && PentagramCamera != null)
		{
			GameObject wvObj;
			
			PentagramCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			
			wvObj = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);
			
			WebviewUIController webview = wvObj.GetComponent<WebviewUIController>();
			webview.SetFrameActive(true);
			
			// Closing the web view restores pentagram input only after a one-second delay.
			webview.CloseCallback = () => { StartCoroutine(EnablePentagramCameraWithDelay(1.0f));
				RegistNativeButton(this.gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
			};
			
			webview.LabelTitle.text = WebviewConfig.MENU_HELP_TEXT;
			
			WebviewLoader loader = webview.GetComponent<WebviewLoader>();
			// Margins are set before LoadURL runs.
			loader.SetMargins(12, 68, 18, 20);
			
			// Load URL
			WebviewLoader.LoadURL (WebviewConfig.URL_MENU_HELP);
		}
	}

	private IEnumerator EnablePentagramCameraWithDelay(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);

		// Skips re-enabling input if the help popup was reopened during the wait.
		if(!HelpPopup.activeSelf)
		PentagramCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
	}
	
	public void OnHelpMovieButtonClicked()
	{
		HelpPopup.SetActive(false);
		
		PentagramCamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		
		// Reset before leaving for the tutorial page.
		pentagramBGMToPlay = 0;
		
		Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_pentagram_page",
		                                                 PageSwitchManager.Effect.Loading,
		                                                 PageSwitchManager.LoadType.Clean,
		                                                 new TutorialPentagramPagePretask());
	}

	public void ShowAPResetPopup()
	{
		APResetPopup.SetActive(true);
		
		// Escape and the OK button both close the notice.
		RegistNativeButton(APResetPopup, NativeButtonUtility.buttonType.Escape, OnAPResetOKButtonClicked);

		PentagramCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
	}

	public void OnAPResetOKButtonClicked()
	{
		APResetPopup.SetActive(false);
		
		RegistNativeButton(gameObject, NativeButtonUtility.buttonType.Escape, OnReturnButtonClicked);
		
		PentagramCamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
	}

	/// <summary>
	/// Maps the ability id to a ring circle: 1-40 to circle 1, 41-125 to circle 2, 126-240 to
	/// circle 3; ids of 0 or less, or above 240, count as closed. The key is (area - 1) * 10 +
	/// circle, matching the tens/units split in showBackground, so id 60 in area 2 reads
	/// ringDic[12]. A ring missing from ringDic reads as closed.
	/// </summary>
	private bool CheckInOpenArea(UserAbilityDetailModel ability)
	{
		int area = ability.area - 1;
		int circle = 0;
		int abilityMstId = ability.abilityMstId;
		if(abilityMstId <= 0)
		{
			return false;
		}
		else if( abilityMstId <= 40 )
		{
			circle = 1;
			bool status = false;
			ringDic.TryGetValue(area * 10 + circle, out status);
			return status;
		}
		else if( abilityMstId <= 125 )
		{
			circle = 2;
			bool status = false;
			ringDic.TryGetValue(area * 10 + circle, out status);
			return status;
		}
		else if( abilityMstId <= 240 )
		{
			circle = 3;
			bool status = false;
			ringDic.TryGetValue(area * 10 + circle, out status);
			return status;
		}
		else
		{
			return false;
		}
	}
}
