/*
 * One entry in the friend-request notice lists. Awake wires a click on the entry to open the
 * player-info page, and wires the optional admit, refuse and remove-apply buttons to raise their
 * matching events with this GameObject. Every handler first returns early while the
 * FriendNoticePageController cached in OnEnable has isWorking set. Init fills the labels through
 * setData. Unlike list entries, the unit child is created only once and reused on later Inits.
 */
using UnityEngine;
using Daldatra;

public class FriendNoticeBaseController : FriendInfoBaseController
{
	public GameObject FriendAdmitButton;
	public GameObject FriendRefuseButton;
	public GameObject RemoveApplyButton;
	public FriendDataModel FriendData;
	
	public delegate void OnFriendAdmit (GameObject sender);
	public delegate void OnFriendRefuse (GameObject sender);
	public delegate void OnFriendApplyingCancel (GameObject sender);
	public event OnFriendAdmit OnFriendAdmitCb;
	public event OnFriendRefuse OnFriendRefuseCb;
	public event OnFriendApplyingCancel OnFriendApplyingCancelCb;

    /// <summary>
    /// Found once by type and kept across disable and enable. It supplies the isWorking flag that
    /// every click handler checks.
    /// </summary>
    private FriendNoticePageController fnpc;
	
	private void Awake ()
	{
		RegistUIButton (this.gameObject, "OnFriendListInfoClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		if (FriendAdmitButton != null) {
			RegistUIButton (FriendAdmitButton, "OnFriendAdmitButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (FriendRefuseButton != null) {
			RegistUIButton (FriendRefuseButton, "OnFriendRefuseButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (RemoveApplyButton != null) {
			RegistUIButton (RemoveApplyButton, "OnRemoveApplyButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
	}
	
	private void OnEnable()
	{
		// FindObjectOfType searches the scene for an active FriendNoticePageController. The lookup
		// runs only while no reference is cached.
		if(fnpc == null)
			fnpc = FindObjectOfType(typeof(FriendNoticePageController)) as FriendNoticePageController;
	}
	
	private void OnDisable ()
	{
		// Clearing _init makes the base Update run Init again after the next enable.
		_init = false;
	}

	private void setData()
	{
		// When FriendData is null, none of the labels or the unit are touched.
		if (FriendData == null) {
			return;
		}
		LastLoginLabel.text = FriendData.lastOnline;
		UserNameLabel.text = FriendData.userData.name;
		HPNum.text = FriendData.leaderUnitData.hp.ToString ();
		ATKNum.text = FriendData.leaderUnitData.attack.ToString ();
		DEFNum.text = FriendData.leaderUnitData.defense.ToString ();
		UserLv.text = FriendData.userData.level.ToString();
		SkillName.text = UILabelUtility.ReplaceNewLine(FriendData.leaderUnitData.unitMst.leaderSkill.name, string.Empty);
		SkillDetail.text = UILabelUtility.ReplaceNewLine(FriendData.leaderUnitData.unitMst.leaderSkill.statement, string.Empty);

		if (UnitBase != null) {
			// The unit is created on the first setData only. Later calls reuse the cached object
			// and just refresh its data.
			if (unit == null) {
				unit = NGUITools.AddChild (this.transform.FindChild ("Unit").gameObject, UnitBase);
				unit.SetActive(true);
			} 
		}

		UnitBaseController unitController = unit.GetComponent<UnitBaseController>();
		if (unitController != null) {
			CreateInfo (unitController);
		}
	}

    /// <summary>
    /// Holds the UnitBase instance created in setData. It is not cleared on disable.
    /// </summary>
    private GameObject unit;
	public override void Init ()
	{
		_init = true;
		setData();
	}

	private void CreateInfo(UnitBaseController c)
	{
		if (c == null) {
			return;
		}
		// isShowTexture decides which unit property gets the leader data.
		if (isShowTexture) 
			c.UnitModel = FriendData.leaderUnitData;
		else 
			c.UnitModelNotDrawTexture = FriendData.leaderUnitData;

		c.collider.enabled = false;
		c.Init ();
		this.gameObject.SetActive (true);
	}
	
	/// <summary>
	/// Uses the same 525 offset test as the list entry. The icon texture is set only while
	/// UnitTexture has none.
	/// </summary>
	public void ShowApplyingTexture(float panelY) 
	{
		
		float posY = this.transform.localPosition.y + 525.0f;
		if(posY - panelY < 0.0f)return;
		
		TextureModel fileName = null;
		if( FriendData != null )
		{
			fileName = TextureListModel.GetTextureModel ("unit/icon", FriendData.leaderUnitData.unitMst.img + ".png", true);
		}
		// This local unit hides the cached field and finds the instance by its child path instead.
		Transform unit = transform.FindChild("Unit/UnitBase(Clone)");
		if( fileName != null && 
			unit.GetComponent< UnitBaseController >().UnitTexture.mainTexture == null)
		{
			unit.GetComponent< UnitBaseController >().UnitTexture.mainTexture = fileName.Texture;
		}
	}

	/// <summary>
	/// Same steps as ShowApplyingTexture.
	/// </summary>
	public void ShowApplyTexture(float panelY)
	{
		
		float posY = this.transform.localPosition.y + 525.0f;
		if(posY - panelY < 0.0f)return;
		
		TextureModel fileName = null;
		if (FriendData) {
			fileName = TextureListModel.GetTextureModel ("unit/icon", FriendData.leaderUnitData.unitMst.img + ".png", true);
		}
		Transform unit = transform.FindChild("Unit/UnitBase(Clone)");
		if( fileName != null && 
			unit.GetComponent< UnitBaseController >().UnitTexture.mainTexture == null)
		{
			unit.GetComponent< UnitBaseController >().UnitTexture.mainTexture = fileName.Texture;
		}
	}

	public void OnFriendAdmitButtonClicked ()
	{
		// Clicks are dropped while the page controller's isWorking flag is set. The same guard
		// comes first in every handler below.
		if(fnpc.isWorking)return;
		if (OnFriendAdmitCb != null) {
			OnFriendAdmitCb (this.gameObject);
		}
	}
	
	public void OnFriendRefuseButtonClicked ()
	{
		if(fnpc.isWorking)return;
		if (OnFriendRefuseCb != null) {
			OnFriendRefuseCb (this.gameObject);
		}
	}

	public void OnRemoveApplyButtonClicked ()
	{
		if(fnpc.isWorking)return;
		if (OnFriendApplyingCancelCb != null) {
			OnFriendApplyingCancelCb (this.gameObject);
		}
	}
    	
	/// <summary>
	/// Opens the player-info page for this request's user with LoadType.Normal, unless the page
	/// controller is working.
	/// </summary>
	private void OnFriendListInfoClicked ()
	{
		if(fnpc.isWorking)return;
        MenuPlayerinfoPagePretask pretask = new MenuPlayerinfoPagePretask(true, FriendData.userData.uid);
        pretask.SetUnloadTextureAll(false, false);
        PageSwitchManager.Instance.SwitchPage("menu_playerinfo_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, pretask, null);
	}
}
