/*
 * Base for PvP achievement rows. It holds the shared label and icon references, and it calls the
 * virtual Init on the first Update after each enable, because OnDisable clears _init.
 */
using UnityEngine;

public class PvpAchieveBaseController : UIControllerBase
{
	public UIGradientLabel RankStart;
	public UIGradientLabel RankEnd;
	public UIGradientLabel RankDash;
	public UIGradientLabel RankText;
	public GameObject Item;
	public GameObject ItemIconBase;
	public GameObject RewardComplete;
	public UILabel ItemCount;
	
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
