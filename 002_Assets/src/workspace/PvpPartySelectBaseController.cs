/*
 * Shows one slot of the PvP party editor. Update calls Init until _init is set. Init picks a
 * background and toggles overlays by the slot's role (partner, leader or plain), spawns the unit's
 * 3D model under UnitRoot, and hands the model to the Status panel's UnitStatusBaseController.
 * Setting _init back to false after changing model makes the next Update rebuild the slot. When
 * the slot holds a real unit, Init registers OnSelfClicked, which saves the party, stores the
 * chosen unit and the return page in DataBase, and switches to the unit detail page.
 */
using UnityEngine;

public class PvpPartySelectBaseController : UIControllerBase {
	public UISprite BGSprite;
	public string NormalBG;
	public string FriendBG;
	public string LeaderBG;
	public GameObject Status;
	public UISprite AttributeSprite;
	public GameObject UnitRoot;
	public PartyUnitModel model = null;
    public bool _init;
    public GameObject NoPartner;
    public GameObject ChangeUnit;
    public bool isEditPage;
    public bool ShowPartner = true;
	
	/// <summary>
	/// Indexed by model.attribute minus one: attribute 1 gives the first name and 5 the last. Init
	/// hides the icon for 0 or below.
	/// </summary>
	private string[] attribute_name = new string[] {"icon_red","icon_blue","icon_green",
													"icon_yellow","icon_purple"};
	
	/// <summary>
	/// Init sets _init at once, so it runs a single time per reset of the flag.
	/// </summary>
	void Update () {
		if(_init == false) {
			Init();	
		}	
	}
	
	/// <summary>
	/// Greys out the leader-change child button: isEnabled stops clicks, and UpdateColor refreshes
	/// its tint to match.
	/// </summary>
	public void DisableLeaderButton() {
        GameObject LeaderButton;

        LeaderButton = this.transform.FindChild("Button_Leader_Change").gameObject;
        if (LeaderButton != null)
        {
            LeaderButton.GetComponent<UIButton>().isEnabled = false;
            LeaderButton.GetComponent<UIButton>().UpdateColor(false, true);
        }
        
    }
    /// <summary>
    /// Mirror of DisableLeaderButton that makes the leader-change button clickable again and
    /// restores its tint.
    /// </summary>
    public void EnableLeaderButton()
    {
        GameObject LeaderButton;

        LeaderButton = this.transform.FindChild("Button_Leader_Change").gameObject;
        if (LeaderButton != null)
        {
            LeaderButton.GetComponent<UIButton>().isEnabled = true;
            LeaderButton.GetComponent<UIButton>().UpdateColor(true, true);
        }

    }

	/// <summary>
	/// Role checks are ordered, so isPartnerUnit == 1 wins over isLeaderUnit == 1. A unit flagged
	/// as both gets the friend background and no leader button. A null model leaves the slot as it
	/// was, apart from marking it initialised.
	/// </summary>
	public void Init() {
		_init = true;
		if (model != null) {
            Transform ChangeLeaderButton = this.transform.FindChild("Button_Leader_Change");

			// The partner slot cannot be changed. ShowPartner decides whether its Status panel or
			// the NoPartner placeholder is shown, and Status is toggled only when NoPartner
			// exists.
			if(model.isPartnerUnit == 1) {
                BGSprite.spriteName = FriendBG;
                if (ChangeUnit != null)
                {
                    ChangeUnit.SetActive(false);
                }
                if (NoPartner != null)
                {
                    if (ShowPartner == true)
                    {
                        NoPartner.SetActive(false);
                        Status.SetActive(true);
                    }
                    else
                    {
                        NoPartner.SetActive(true);
                        Status.SetActive(false);
                    }
                }
                if (ChangeLeaderButton != null)
                {
                    ChangeLeaderButton.gameObject.SetActive(false);
                }

			} else if(model.isLeaderUnit == 1) { 
				// Only the leader slot shows the leader-change button.
				BGSprite.spriteName = LeaderBG;
                if (ChangeUnit != null)
                {
                    ChangeUnit.SetActive(true);
                }
                if (NoPartner != null)
                {
                    NoPartner.SetActive(false);
                }
                if (ChangeLeaderButton != null)
                {
                    ChangeLeaderButton.gameObject.SetActive(true);
                }
			} else {
				BGSprite.spriteName = NormalBG;
                if (ChangeUnit != null)
                {
                    ChangeUnit.SetActive(true);
                }
                if (NoPartner != null)
                {
                    NoPartner.SetActive(false);
                }
                if (ChangeLeaderButton != null)
                {
                    ChangeLeaderButton.gameObject.SetActive(false);
                }
			}
			
			// unitMstId 0 means an empty slot, so the model and the icon are cleared. A partner
			// hidden by ShowPartner being false is cleared the same way, so its unit stays out of
			// view.
			if(model.unitMstId != 0) {
                if (model.isPartnerUnit != 1 || ShowPartner)
                {
                    if (model.attribute > 0)
                    {
                        AttributeSprite.enabled = true;
                        AttributeSprite.gameObject.SetActive(true);
                        AttributeSprite.spriteName = attribute_name[model.attribute - 1];
                    }
                    else
                    {
                        AttributeSprite.enabled = false;
                        AttributeSprite.gameObject.SetActive(false);
                    }
                    // Destroy takes effect only at frame end, so DetachChildren empties UnitRoot
                    // now. Without it, the old model would still sit beside the new one this
                    // frame.
                    if (UnitRoot.transform.childCount > 0)
                    {
                        foreach (Transform n in UnitRoot.transform)
                        {
                            Destroy(n.gameObject);
                        }

                        UnitRoot.transform.DetachChildren();
                    }
                    // Loads the model from the lightcharacter bundle by assetName, then parents it
                    // to UnitRoot and resets its transform.
                    GameObject unit = (GameObject)Instantiate(AssetbundleListModel.GetAssetbundleModel("lightcharacter", model.assetName).Assetbundle.mainAsset);
                    unit.transform.parent = UnitRoot.transform;
                    GameObjectUtility.Reset(unit);
                    // Outside the edit page the model goes to the front 3D layer; on the edit page
                    // it uses the unit layer.
                    if (isEditPage == false)
                    {
                        LayerManager.ChangeLayerRecursively(unit.transform, Config.LAYER_FRONT3D);
                    }
                    else
                    {
                        LayerManager.ChangeLayerRecursively(unit.transform, Config.LAYER_UNIT);
                    } 
                }
                else
                {
                    if (UnitRoot.transform.childCount > 0)
                    {
                        foreach (Transform n in UnitRoot.transform)
                        {
                            Destroy(n.gameObject);
                        }

                        UnitRoot.transform.DetachChildren();
                    }
                    AttributeSprite.enabled = false;
                    AttributeSprite.gameObject.SetActive(false);
                }
			} else {
				if(UnitRoot.transform.childCount > 0) {
					foreach(Transform n in UnitRoot.transform) {
						Destroy(n.gameObject);	
					}
			
					UnitRoot.transform.DetachChildren();
				}
				AttributeSprite.enabled = false;
				AttributeSprite.gameObject.SetActive(false);
			}
			// The status panel gets the same model and is rebuilt. The slot becomes clickable only
			// when unitDataId and unitMstId are both positive, and only when Status exists.
			if(Status != null) {
				Status.GetComponent<UnitStatusBaseController>().model = model;
				Status.GetComponent<UnitStatusBaseController>().Init();
                if (model.unitDataId > 0 && model.unitMstId > 0)
                {
                    RegistUIButton(this.gameObject, "OnSelfClicked", UIButtonMessage.Trigger.OnClick);
                }
			}
		}
	}
    /// <summary>
    /// Saves the current party first, then records the tapped unit and the edit page as the page to
    /// return to, so the unit detail page can read both from DataBase.
    /// </summary>
    public void OnSelfClicked(GameObject sender)
    {
        Debug.Log(sender);
        PvpPartyEditPageController EditController = GameObject.Find("PvpPartyEditPageController").GetComponent<PvpPartyEditPageController>();
        EditController.SaveParty(null, null);
        // model適応
        UnitListModel unitList = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
        PartyEditRuntimeModel partyEditRuntimeModel = Singleton<DataBase>.Instance.GetModel<PartyEditRuntimeModel>();
        if (unitList != null)
        {
            PvpPartySelectBaseController unitSelect = sender.GetComponent<PvpPartySelectBaseController>();
            if (unitSelect != null)
            {
                // A missing model falls back to unitDataId 0. If no unit matches, the method stops
                // without switching pages.
                int unitDataId = unitSelect.model ? unitSelect.model.unitDataId : 0;
                UnitSimpleModel unitSimpleModel = unitList.GetUnitByUnitDataId(unitDataId);
                if (unitSimpleModel != null)
                {
                    UnitSelectedModel unitSelected = ScriptableObject.CreateInstance<UnitSelectedModel>();
                    unitSelected.unitModel = unitSimpleModel;
                    Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>(unitSelected);
                    PageHistoryRuntimeModel pageHistory = ScriptableObject.CreateInstance<PageHistoryRuntimeModel>();
                    pageHistory.fromPage = "pvp_pages/pvp_party_edit_page";
                    Singleton<DataBase>.Instance.SetModel<PageHistoryRuntimeModel>(pageHistory);
                    // The selector index is clamped to the five slots: an index of 7 gives 4, and
                    // -1 gives 0.
                    int slotId = Mathf.Clamp(EditController.Panel.GetComponent<SelectorPanel>().Index, 0, 4);
                    int returnPage = PvpPartyEditPageController.returnPage;

                    UnitDetailPretask pretask = new UnitDetailPretask(true, slotId, returnPage);
                    // Asset bundles stay loaded across the switch, and the edit page's camera is
                    // turned off before the Clean page load.
                    pretask.SetUnloadAssetBundleAll(false);
                    EditController.MainCamera.gameObject.SetActive(false);

                    Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page",
                                                                     PageSwitchManager.Effect.Loading,
                                                                     PageSwitchManager.LoadType.Clean,
                                                                     pretask,
                                                                     null);
                }
            }
        }
    }
}
