/*
 * Base for friend entry views. Update calls the virtual Init the first time it runs after each
 * enable, because OnDisable clears _init. Subclasses override Init, set _init to true and fill the
 * shared label fields. SwitchContainer shows either the status panel or the skill panel.
 */
using UnityEngine;
using Daldatra;

public class FriendInfoBaseController : UIControllerBase
{
	public GameObject StatusContainer;
	public GameObject SkillContainer;
	public UILabel UserNameLabel;
	public UILabel LastLoginLabel;
	public UILabel HPNum;
	public UILabel ATKNum;
	public UILabel DEFNum;
	public UILabel SkillName;
	public UILabel SkillDetail;
    public UILabel UserLv;
    public GameObject UnitBase;
	[HideInInspector]
	public bool _init;
	[HideInInspector]
	public bool isShowTexture = false;
	
	private void Update ()
	{
		if (!_init) {
			Init ();
		}
	}
	
	private void OnDisable ()
	{
		_init = false;
	}
	
	public virtual void Init ()
	{
	}
	
	/// <summary>
	/// Both containers stay as they are if either one is unassigned or if activeName is neither
	/// "status" nor "skill".
	/// </summary>
	public void SwitchContainer (string activeName)
	{
		if (SkillContainer == null || StatusContainer == null) {
			return;
		}
		switch (activeName) {
		case "status":
			SkillContainer.SetActive (false);
			StatusContainer.SetActive (true);
			break;
		case "skill":
			StatusContainer.SetActive (false);
			SkillContainer.SetActive (true);
			break;
		}
	}
}
