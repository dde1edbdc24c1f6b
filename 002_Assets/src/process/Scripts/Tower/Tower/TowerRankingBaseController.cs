/*
 * Base for tower ranking rows: Update calls the virtual Init until it sets _init, and OnDisable
 * clears the flag so each enable initialises the row again.
 */
using UnityEngine;

public class TowerRankingBaseController : UIControllerBase
{
	public UILabel UserNameLabel;
	public UILabel Rank;
	public UILabel PlayerRank;

    public GameObject UnitBase;
    public GameObject TopRank;

    [HideInInspector]
    public bool _init = false;

    [HideInInspector]
    public bool isShowTexture = false;

    void Update ()
    {
        if(!_init)
        {
            Init();
        }
    }

    void OnDisable()
    {
        _init = false;
    }

    /// <summary>
    /// An override must set _init to true, or Update calls it on every frame.
    /// </summary>
    public virtual void Init(){
			_init = true;
		}
}
