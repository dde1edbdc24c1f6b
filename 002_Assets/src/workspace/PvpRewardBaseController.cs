/*
 * Base for one PvP reward row. Update calls the overridable Init until _init is set, and OnDisable
 * clears the flag so the row rebuilds each time it is enabled again.
 */
using UnityEngine;

public class PvpRewardBaseController : UIControllerBase {
    public UIGradientLabel RankStart;
    public UIGradientLabel RankEnd;
    public UIGradientLabel RankDash;
    public UIGradientLabel RankText;
    public GameObject Item1;
    public GameObject Item2;
    public GameObject Item3;
    public GameObject ItemIconBase;
    public UILabel ItemCount1;
    public UILabel ItemCount2;
    public UILabel ItemCount3;
	
	[HideInInspector]
	public bool _init = false;
	[HideInInspector]
	public bool isShowTexture = false;
	
	void Update () {
		if(_init == false) {
			Init();
		}
	}
	
	void OnDisable() {
		_init = false;
	}
	
	public virtual void Init() {}
}
