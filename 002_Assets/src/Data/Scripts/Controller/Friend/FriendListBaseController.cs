/*
 * One entry in the friend list. Awake makes a click on the whole entry open the friend's
 * player-info page, and makes the optional cancel button raise onFriendCancelCb with this
 * GameObject. Init runs from the base Update. It copies FriendData into the labels, then replaces
 * the children of "Unit" with a fresh UnitBase instance and hands it the leader unit. ShowTexture
 * takes a panel position and fills the unit icon texture only once the entry's offset position
 * reaches it.
 */
using UnityEngine;
using Daldatra;

public class FriendListBaseController : FriendInfoBaseController
{
	public GameObject FriendCancelButton;
	public FriendDataModel FriendData;
	
	public delegate void OnFriendCancel (GameObject sender);
	/// <summary>
	/// Subscribers receive this entry's GameObject, so one handler can tell which entry was
	/// cancelled.
	/// </summary>
	public event OnFriendCancel onFriendCancelCb;
	
	private void Awake ()
	{
		RegistUIButton (this.gameObject, "OnFriendListInfoClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		if (FriendCancelButton != null) {
			RegistUIButton (FriendCancelButton, "OnFriendCancelClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
	}
	
	public override void Init ()
	{
		_init = true;		
		if (FriendData != null) {
			LastLoginLabel.text = FriendData.lastOnline;
			UserNameLabel.text = FriendData.userData.name + string.Empty;
			HPNum.text = FriendData.leaderUnitData.hp + string.Empty;
			ATKNum.text = FriendData.leaderUnitData.attack + string.Empty;
			DEFNum.text = FriendData.leaderUnitData.defense + string.Empty;
			UserLv.text = FriendData.userData.level.ToString();
			SkillName.text = FriendData.leaderUnitData.unitMst.leaderSkill.name;
			SkillDetail.text = UILabelUtility.ReplaceNewLine(FriendData.leaderUnitData.unitMst.leaderSkill.statement, string.Empty);
			if (UnitBase != null) {
				// Destroy takes effect at the end of the frame, so the old unit objects are still
				// present while the new child is added.
				if (transform.FindChild ("Unit").gameObject != null) {
					foreach (Transform child in transform.FindChild("Unit")) {
			            Destroy(child.gameObject);
			        }
				}
				GameObject unit = NGUITools.AddChild (this.transform.FindChild ("Unit").gameObject, UnitBase);
				UnitBaseController unitController = unit.GetComponent<UnitBaseController> ();
				if (unitController != null) {
					CreateInfo (unitController);
				}
			}
		}
	}

    private void CreateInfo(UnitBaseController c)
    {
		if (c != null) {
			// isShowTexture decides which unit property gets the leader data.
			if (isShowTexture)
			c.UnitModel = FriendData.leaderUnitData;
			else
			c.UnitModelNotDrawTexture = FriendData.leaderUnitData;
			c.collider.enabled = false;
	        c.Init();
			this.gameObject.SetActive(true);
		}
    }
	
	public void ShowTexture(float panelY) 
	{
		
		// For example, with localPosition.y = −600, the value is −75. With panelY = −100 the
		// difference is 25, so the method goes on. With panelY = 0 the difference is −75, so it
		// returns.
		float posY = this.transform.localPosition.y + 525.0f;
		if(posY - panelY < 0.0f)return;
		
		TextureModel fileName = null;
		if (FriendData) {
			fileName = TextureListModel.GetTextureModel ("unit/icon", FriendData.leaderUnitData.unitMst.img + ".png", true);
		}
		// The path expects the instance added in Init to be named UnitBase(Clone).
		Transform unit = transform.FindChild("Unit/UnitBase(Clone)");
		// A texture is assigned only while UnitTexture has none, so repeated calls during
		// scrolling leave an already-set icon alone.
		if( fileName != null && 
			unit.GetComponent< UnitBaseController >().UnitTexture.mainTexture == null)
		{
			unit.GetComponent< UnitBaseController >().UnitTexture.mainTexture = fileName.Texture;
		}
	}

	public void OnFriendCancelClicked ()
	{
        if (onFriendCancelCb != null) {
            onFriendCancelCb(this.gameObject);
        }
	}
	
    	
	private void OnFriendListInfoClicked ()
	{
        // Unlike the footer page switches, this one uses LoadType.Normal and a pretask built with
        // the friend's uid.
        MenuPlayerinfoPagePretask pretask = new MenuPlayerinfoPagePretask(true, FriendData.userData.uid);
        pretask.SetUnloadTextureAll(false, false);
        PageSwitchManager.Instance.SwitchPage("menu_playerinfo_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, pretask, null);
	}
}
