/*
 * 共闘クエストのパートナー（アシスト）選択ページ
 */
using UnityEngine;
using Daldatra;

public class EventQuestPartnerSelectPageController : UIControllerBase 
{
    public UICamera NGUICamera;
    public UIGrid GridPartnerList;
    public GameObject PartnerSelectBase;
    public GameObject BackBtn;

	public GameObject SelectPartyPopup;
    public GameObject SelectPartyUnitContainer;
    public GameObject SelectPartyUnitBase;
    public UILabel SelectPartyPopupTitle; 
    public UILabel SelectPartyPopupComment; 
    public UILabel SelectPartyUserName;
    public UILabel SelectPartyDistance;
    public GameObject SelectPartyPopupCancelBtn;
    public GameObject SelectPartyPopupOkBtn;
    
    public GameObject ConfirmPartyPopup;
    public GameObject ConfirmPartyUnitBase;
    public UILabel ConfirmPartyPopupTitle; 
    public UILabel ConfirmPartyPopupComment; 
    public GameObject ConfirmParty1UnitContainer;
    public UILabel ConfirmParty1UserName;
    public UILabel ConfirmParty1Distance;
    public GameObject ConfirmParty2UnitContainer;
    public UILabel ConfirmParty2UserName;
    public UILabel ConfirmParty2Distance;
    public GameObject ConfirmPartyPopupCancelBtn;
    public GameObject ConfirmPartyPopupOkBtn;
    
    /// <summary>
    /// Read once in Awake, so every later OnEnable rebuilds the list from this same array.
    /// </summary>
    private JointPartnerPartyDataModel[] _partnerModel;
    /// <summary>
    /// Row whose selection popup is open; SetPartner and UnsetPartner act on it.
    /// </summary>
    private JointFriendSelectBaseController _selectObjFriendController;

    /// <summary>
    /// Rows filling partner slot 1 and slot 2, kept so ClearSelectParties can reset their selection
    /// frames.
    /// </summary>
    private GameObject _selectParty1 = null;
    private GameObject _selectParty2 = null;

    /// <summary>
    /// Registers the buttons whose handlers never change. The selection popup's OK button is bound
    /// later in OnPartySelected, depending on the row picked.
    /// </summary>
    void Awake()
    {
        RegistUIButton(BackBtn, "OnBackBtnClicked");
        RegistUIButton(SelectPartyPopupCancelBtn, "OnPopupCloseBtnClicked");
        RegistUIButton(ConfirmPartyPopupCancelBtn, "OnConfirmCancelBtnClicked");
        RegistUIButton(ConfirmPartyPopupOkBtn, "GoBattleScene");
        _partnerModel = DataBase.Instance.GetModel<JointPartnerPartyDataModel[]>();
    }

	void OnEnable () {
        SetAtlasTexture(false);
        SetLabelText(false);

        OnErrorModel onErrorModel = DataBase.Instance.GetModel<OnErrorModel>();
		// A stored joint-quest error sends the user back to the event top page instead of building
		// the partner list.
		if (onErrorModel != null && onErrorModel.category == OnErrorModel.ErrorCategory.JointQuest)
		{
			PageSwitchManager.Instance.SwitchPage("events/event_quest_top_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean, new EventQuestTopPagePretask());
		}
		else
		{
			Init();
		}
	}

    /// <summary>
    /// Sets the popup titles, empties the partner grid and adds one selectable row per partner
    /// model. If the template's collider is off, it is enabled so the row can be clicked. Unity's
    /// Destroy takes effect at the end of the frame, so old rows are still children while the new
    /// ones are added.
    /// </summary>
    private void Init()
    {
        SelectPartyPopupTitle.text = Localization.getText("text_13_595");
        ConfirmPartyPopupTitle.text = Localization.getText("text_13_596");
        ConfirmPartyPopupComment.text = Localization.getText("text_13_597");

        // 表示リセット
		foreach(Transform trans in GridPartnerList.transform)
        {
			Destroy(trans.gameObject);
		}

        foreach(JointPartnerPartyDataModel pModel in _partnerModel)
        {
            GameObject baseObj = NGUITools.AddChild(GridPartnerList.gameObject, PartnerSelectBase);
            // Every row is bound to OnPartySelected, which reads the row's
            // JointFriendSelectBaseController to find its partner.
            RegistUIButton(baseObj, "OnPartySelected");        
            if (!baseObj.collider.enabled)
            {
                baseObj.collider.enabled = true;
            }
            JointFriendSelectBaseController baseController = baseObj.GetComponent<JointFriendSelectBaseController>();
            baseController.model = pModel;
            baseObj.SetActive(true);
        }
    }

    /// <summary>
    /// Fills the selection popup from the clicked row: name, distance inside an NGUI color tag, and
    /// the units of that partner's first party only, so partyList must not be empty. It then opens
    /// the popup, limits input to the popup layer and remembers the row for SetPartner or
    /// UnsetPartner.
    /// </summary>
    public void OnPartySelected(GameObject sender) {
        JointFriendSelectBaseController controller = sender.GetComponent<JointFriendSelectBaseController>();
        SelectPartyUserName.text = controller.model.userData.name;
        SelectPartyDistance.text = "[ff0000]" + controller.model.userDistance.ToString() + "[-]m";
        foreach(Transform child in SelectPartyUnitContainer.transform)
        {
            Destroy(child.gameObject);
        }
        PartyUnitModel[] pList = controller.model.partyList[0].partyUnit;
        foreach(PartyUnitModel pUnitModel in pList)
        {
            GameObject unitObj = NGUITools.AddChild(SelectPartyUnitContainer, SelectPartyUnitBase);
            JointQuestPartnerPartyUnitBaseController unitController = unitObj.GetComponent<JointQuestPartnerPartyUnitBaseController>();
            unitController.model = pUnitModel;
            unitController.Init();
            unitObj.SetActive(true);
        }

        // Asks the grid to lay out the unit icons just added.
        SelectPartyUnitContainer.GetComponent<UIGrid>().repositionNow = true;

        SelectPartyPopup.SetActive(true);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
        _selectObjFriendController = controller;

        // 選択したパーティーがすでに編成されていた場合少し変更
        if (controller.isSelected)
        {
            // A row already in a slot gets the release wording, and OK releases it. Any other row
            // gets the choose wording, and OK adds it.
            SelectPartyPopupComment.text = Localization.getText("text_13_598");
            RegistUIButton(SelectPartyPopupOkBtn, "UnsetPartner");
        }
        else
        {
            SelectPartyPopupComment.text = Localization.getText("text_13_599");
            RegistUIButton(SelectPartyPopupOkBtn, "SetPartner");
        }
    }

    /// <summary>
    /// Fills slot 1 first. Slot 2 is filled only when it is empty and the row's model differs from
    /// slot 1, and filling it opens the confirmation at once. Choosing A then B puts A in slot 1
    /// and B in slot 2 and shows the confirm popup. A third choice with both slots full only writes
    /// a localized debug log.
    /// </summary>
    private void SetPartner() {
        Debug.Log( "set" );
        SelectPartyPopup.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;

        // 選択した相手を保持しとく
        BattleSelectedModel model = DataBase.Instance.GetModel<BattleSelectedModel>();
        if (model.jointPartnerParty1 == null) 
        {
            model.jointPartnerParty1 = _selectObjFriendController.model;
            // isSelected and the frame mark the row, so a later click on it offers release
            // instead.
            _selectObjFriendController.isSelected = true;
            _selectObjFriendController.DispSelectFrame();
            _selectParty1 = _selectObjFriendController.gameObject;
        }
        else if(model.jointPartnerParty2 == null  
                && model.jointPartnerParty1 != _selectObjFriendController.model ) {
            model.jointPartnerParty2 = _selectObjFriendController.model;
            _selectObjFriendController.isSelected = true;
            _selectObjFriendController.DispSelectFrame();
            _selectParty2 = _selectObjFriendController.gameObject;
            DispConfirmPartyPopup();
        }
        else
        {
            Debug.Log(Localization.getText("debug_13_23"));
        }
    }

    /// <summary>
    /// Releases whichever slot holds the remembered row's model, comparing by reference and
    /// checking slot 1 first, then clears the row's frame. A model found in neither slot changes
    /// nothing beyond closing the popup.
    /// </summary>
    private void UnsetPartner() {
        Debug.Log( "unset" );
        SelectPartyPopup.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;

        BattleSelectedModel model = DataBase.Instance.GetModel<BattleSelectedModel>();
        if (model.jointPartnerParty1 != null && model.jointPartnerParty1 == _selectObjFriendController.model) 
        {
            model.jointPartnerParty1 = null;
            _selectObjFriendController.isSelected = false;
            _selectObjFriendController.DispSelectFrame();
            _selectParty1 = null;
        }
        else if(model.jointPartnerParty2 != null 
                 && model.jointPartnerParty2 == _selectObjFriendController.model ) {
            model.jointPartnerParty2 = null;
            _selectObjFriendController.isSelected = false;
            _selectObjFriendController.DispSelectFrame();
            _selectParty2 = null;
        }
    }

    /// <summary>
    /// Needs both slots filled, which holds when SetPartner calls it from its slot-2 branch.
    /// Empties both unit containers, then fills each side with its partner's name, distance and
    /// first-party units.
    /// </summary>
    private void DispConfirmPartyPopup()
    {
        // 確認ポップアップ表示
        BattleSelectedModel selected = DataBase.Instance.GetModel<BattleSelectedModel>();
        JointPartnerPartyDataModel p1Model = selected.jointPartnerParty1;
        JointPartnerPartyDataModel p2Model = selected.jointPartnerParty2;

        //表示リセット
        foreach(Transform child in ConfirmParty1UnitContainer.transform)
        {
            Destroy(child.gameObject);
        }
        foreach(Transform child in ConfirmParty2UnitContainer.transform)
        {
            Destroy(child.gameObject);
        }

        ConfirmParty1UserName.text = p1Model.userData.name;
        ConfirmParty1Distance.text = p1Model.userDistance.ToString();
        foreach(PartyUnitModel pUnitModel in p1Model.partyList[0].partyUnit)
        {
            GameObject unitObj = NGUITools.AddChild(ConfirmParty1UnitContainer, ConfirmPartyUnitBase);
            JointQuestPartnerPartyUnitBaseController unitController = unitObj.GetComponent<JointQuestPartnerPartyUnitBaseController>();
            unitController.model = pUnitModel;
            unitController.Init();
            unitObj.SetActive(true);
        }
        ConfirmParty1UnitContainer.GetComponent<UIGrid>().repositionNow = true;
        
        ConfirmParty2UserName.text = p2Model.userData.name;
        ConfirmParty2Distance.text = p2Model.userDistance.ToString();
        foreach(PartyUnitModel pUnitModel in p2Model.partyList[0].partyUnit)
        {
            GameObject unitObj = NGUITools.AddChild(ConfirmParty2UnitContainer, ConfirmPartyUnitBase);
            JointQuestPartnerPartyUnitBaseController unitController = unitObj.GetComponent<JointQuestPartnerPartyUnitBaseController>();
            unitController.model = pUnitModel;
            unitController.Init();
            unitObj.SetActive(true);
        }
        ConfirmParty2UnitContainer.GetComponent<UIGrid>().repositionNow = true;

        ConfirmPartyPopup.SetActive(true);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
    }

    /// <summary>
    /// Cancelling drops both choices, so the user picks two partners again from the start.
    /// </summary>
    private void OnConfirmCancelBtnClicked()
    {
        ClearSelectParties();
        ConfirmPartyPopup.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
    }

    /// <summary>
    /// Nulls both slots, stores the model back into DataBase and clears the frames of the
    /// remembered rows.
    /// </summary>
    private void ClearSelectParties()
    {
        // 選択したのを無効化
        BattleSelectedModel model = DataBase.Instance.GetModel<BattleSelectedModel>();
        model.jointPartnerParty1 = null;
        model.jointPartnerParty2 = null;
        DataBase.Instance.SetModel<BattleSelectedModel>(model);
        if (_selectParty1 != null)
        {
            JointFriendSelectBaseController selectController = _selectParty1.GetComponent<JointFriendSelectBaseController>();
            selectController.isSelected = false;
            selectController.DispSelectFrame();
        }
        if (_selectParty2 != null)
        {
            JointFriendSelectBaseController selectController = _selectParty2.GetComponent<JointFriendSelectBaseController>();
            selectController.isSelected = false;
            selectController.DispSelectFrame();
        }
    }

	private void GoBattleScene()
	{
		BattleSelectedModel model = DataBase.Instance.GetModel<BattleSelectedModel>();
		// The battle starts only with both partner slots filled; otherwise the click is ignored.
		if (model.jointPartnerParty1 == null || model.jointPartnerParty2 == null)
		{
			return;
		}

        // バトルシーンへ
        PageSwitchUtility.GotoBattleScene();
	}

    private void OnBackBtnClicked()
    {
        // Selections are cleared first, so no partner choice stays in BattleSelectedModel after
        // leaving.
        ClearSelectParties();
        PageSwitchManager.Instance.SwitchPage("events/event_quest_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean);
    }

    private void OnPopupCloseBtnClicked()
    {
        // The slots stay as they are; only the popup closes, and input returns to the default
        // layer.
        if (SelectPartyPopup.activeSelf) SelectPartyPopup.SetActive(false);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
    }
} // class
