/*
 * Base for one PvP ranking row. Update calls the overridable Init once per enable, because
 * OnDisable clears _init so a reused row is rebuilt.
 */
using UnityEngine;

public class PvpRankingBaseController : UIControllerBase {
	public UILabel UserNameLabel;
	public UIGradientLabel Rank;
	public UILabel Point;
	public UILabel Level;
    public GameObject UnitBase;
    public GameObject MyCover;
	
	[HideInInspector]
	public bool _init = false;
	[HideInInspector]
    public bool isShowTexture = false;

    void Update()
    {
		if(_init == false) {
			Init();
		}
	}

    void OnDisable() {
        _init = false;
    }

	public virtual void Init() {}
}
