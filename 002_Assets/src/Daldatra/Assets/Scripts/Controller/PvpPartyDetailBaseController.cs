/*
 * Mirrors the party slot controller for the PvP party detail screen. On the first Update, Init
 * picks the background and buttons by partner, leader or normal role, rebuilds the 3D character
 * under UnitRoot from the "lightcharacter" bundle, fills Status, and registers a tap handler for
 * slots with a real unit. Tapping a slot opens the unit detail page with a pretask that carries
 * the unit, the enemy id, the selected party index and the return page. This only happens when the
 * party being viewed belongs to someone else.
 */
using UnityEngine;

public class PvpPartyDetailBaseController : UIControllerBase
{
	public UISprite BGSprite;
	public string NormalBG = string.Empty;
	public string FriendBG = string.Empty;
	public string LeaderBG = string.Empty;
	
	public GameObject Status;
	public UISprite AttributeSprite;
	public GameObject UnitRoot;
	
	/// <summary>
	/// Indexed by model.attribute minus one: attribute 2 gives "icon_blue". Attributes of zero or
	/// below hide the sprite instead.
	/// </summary>
	private string[] attribute_name = new string[] { "icon_red", "icon_blue", "icon_green", "icon_yellow", "icon_purple" };
	
	public PartyUnitModel model;
	/// <summary>
	/// While false, each Update calls Init; only Init sets it, and nothing in this class clears it.
	/// </summary>
	public bool _init = false;
	public bool ShowPartner = true;
	
	public GameObject NoPartner;
	public GameObject ChangeUnit;
	public bool isEditPage = false;
	
	/// <summary>
	/// Filled by OnSelfClicked just before they are passed to UnitDetailPretask.
	/// </summary>
	int unitDataId;
	int pvpEnemyId;
	
	void Update () {
		if(!_init) {
			Init();
		}
	}
	
	/// <summary>
	/// Turns off the "Button_Leader_Change" child and calls UpdateColor so its tint follows the
	/// disabled state.
	/// </summary>
	public void DisableLeaderButton()
	{
		GameObject leaderChangeButton = transform.FindChild ("Button_Leader_Change").gameObject;
		if (leaderChangeButton != null) {
			leaderChangeButton.GetComponent<UIButton>().isEnabled = false;
			leaderChangeButton.GetComponent<UIButton>().UpdateColor (false, true);
		}
	}
	
	public void EnableLeaderButton()
	{
		GameObject leaderChangeButton = transform.FindChild ("Button_Leader_Change").gameObject;
		if (leaderChangeButton != null) {
			leaderChangeButton.GetComponent<UIButton>().isEnabled = true;
			leaderChangeButton.GetComponent<UIButton>().UpdateColor (true, true);
		}
	}
	
	/// <summary>
	/// With a null model it only sets _init. Roles are checked as partner first, then leader, then
	/// normal, so a model marked both partner and leader gets the partner layout.
	/// </summary>
	new public void Init()
	{	
		_init = true;
		if(model != null) {
			var btnTry = transform.FindChild("Button_Leader_Change");
			
			// A partner slot hides ChangeUnit and the leader button; ShowPartner swaps between
			// NoPartner and Status only when NoPartner is assigned.
			if(model.isPartnerUnit == ((int)eBool.TRUE))//prtnerの設定
            {
                BGSprite.spriteName = this.FriendBG;
                if(ChangeUnit != null) ChangeUnit.SetActive(false);
                if(NoPartner != null) 
				{
					if (ShowPartner) {
						NoPartner.SetActive (false);
						Status.SetActive (true);
					} else {
						NoPartner.SetActive (true);
						Status.SetActive (false);
					}
				}
				if(btnTry != null) btnTry.gameObject.SetActive(false);
			}
            else
            {
				// Only a leader slot shows the leader change button.
				if(model.isLeaderUnit == ((int)eBool.TRUE)){//leaderの設定
					BGSprite.spriteName = this.LeaderBG;
					if(ChangeUnit != null) ChangeUnit.SetActive(true);
                    if(NoPartner != null) NoPartner.SetActive(false);
                   	if(btnTry != null) btnTry.gameObject.SetActive(true);
				}
                else
                {
                    BGSprite.spriteName = this.NormalBG;
                    if(ChangeUnit != null) ChangeUnit.SetActive(true);
                    if(NoPartner != null) NoPartner.SetActive(false);
				   	if(btnTry != null) btnTry.gameObject.SetActive(false);
                }
            }
			
			// A zero unitMstId, or a partner hidden by ShowPartner, clears the character and hides
			// the attribute icon.
			if (model.unitMstId != 0) {
				if (!(model.isPartnerUnit == ((int)eBool.TRUE) && !ShowPartner)) {
					if (model.attribute > 0) {
						AttributeSprite.enabled = true;
						AttributeSprite.gameObject.SetActive (true);
						AttributeSprite.spriteName = attribute_name [model.attribute - 1];
					} else {
						AttributeSprite.enabled = false;
						AttributeSprite.gameObject.SetActive (false);
					}
		
					// DetachChildren runs after Destroy because destruction is deferred to the end
					// of the frame; detaching removes the old models from UnitRoot right away.
					if (UnitRoot.transform.childCount > 0) {
						foreach (Transform chi in UnitRoot.transform) {
							Destroy (chi.gameObject);
						}
						UnitRoot.transform.DetachChildren ();
					}
		
					GameObject chara = (GameObject)Instantiate (AssetbundleListModel.GetAssetbundleModel ("lightcharacter", model.assetName).Assetbundle.mainAsset);
					chara.transform.parent = UnitRoot.transform;
					chara.Reset ();
					// LAYER_UNIT is used on the edit page, LAYER_FRONT3D elsewhere.
					if (!isEditPage) {
						LayerManager.ChangeLayerRecursively (chara.transform, Config.LAYER_FRONT3D);
					} else {
						LayerManager.ChangeLayerRecursively (chara.transform, Config.LAYER_UNIT);
					}
				} else {
					if (UnitRoot.transform.childCount > 0) {
						foreach (Transform chi in UnitRoot.transform) {
							Destroy (chi.gameObject);
						}
						UnitRoot.transform.DetachChildren ();
					}
		
					AttributeSprite.enabled = false;
					AttributeSprite.gameObject.SetActive (false);
				}
			} else {
				if (UnitRoot.transform.childCount > 0) {
					foreach (Transform chi in UnitRoot.transform) {
						Destroy (chi.gameObject);
					}
					UnitRoot.transform.DetachChildren ();
				}
		
				AttributeSprite.enabled = false;
				AttributeSprite.gameObject.SetActive (false);
			}
			if(Status != null) {
				Status.GetComponent<UnitStatusBaseController>().model = model;
				Status.GetComponent<UnitStatusBaseController>().Init();
				// The click handler is added only when both unitDataId and unitMstId are positive,
				// so empty slots cannot be tapped.
				if(model.unitDataId > 0 && model.unitMstId > 0)
					RegistUIButton(gameObject, "OnSelfClicked");
			}
		}
	}
	
	/// <summary>
	/// Unlike the party edit slot, this handler does not save a party or write PlayerPrefs. All the
	/// state the detail page needs goes into the pretask instead.
	/// </summary>
	public void OnSelfClicked(GameObject sender)
	{
		Debug.Log (sender);
		PvpPartyDetailBaseController target = sender.GetComponent<PvpPartyDetailBaseController>();
		
		if(null != target) {
			
			// The switch only happens when the viewed id differs from the player's own id.
			if(PvpPartyDetailPageController.pvpEnemyId != PvpPartyDetailPageController.pvpMyId){
				unitDataId = (target.model != null) ? target.model.unitDataId : 0;
				pvpEnemyId = PvpPartyDetailPageController.pvpEnemyId;
				
				// The selector index is clamped to 0..4; for example, an index of -1 is sent as 0.
				int index = Mathf.Clamp(GameObject.Find("PvpPartyDetailPageController").GetComponent<PvpPartyDetailPageController>().Panel.GetComponent<SelectorPanel>().Index, 0, 4);
				int from = PvpPartyDetailPageController.returnPage;
				UnitDetailPretask pre = new UnitDetailPretask(true, unitDataId, pvpEnemyId, index, from); 
			
				// LoadType.Clean is used here, where the party edit slot uses LoadType.Normal.
				Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, pre );
			}
		}
	}
}
