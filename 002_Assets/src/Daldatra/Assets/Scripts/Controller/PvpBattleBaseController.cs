/*
 * Base for PvP opponent rows. It holds the labels and unit references, and it calls the virtual
 * Init on the first Update after each enable.
 */
using UnityEngine;

public class PvpBattleBaseController : UIControllerBase
{
	public UILabel UserNameLabel;
	public UILabel RankNum;
	public UILabel Point;
	public GameObject UnitBase;
	public GameObject Inactive;
	
	[HideInInspector]
	public bool _init = false;
	[HideInInspector]
	public bool isShowTexture = false;
	
	// Update is called once per frame
	void Update () {
		if(!_init) {
			Init();	
		}
	}
	
	void OnDisable()
	{
		_init = false;
	}
	
	virtual public void Init()
	{
	}
}
