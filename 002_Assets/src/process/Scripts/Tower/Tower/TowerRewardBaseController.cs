/*
 * Base for tower reward rows: Update calls the virtual Init until _init is set, and OnDisable
 * clears the flag so the row is refilled on every enable.
 */
using UnityEngine;

// 色んなアイテムを並べる
public class TowerRewardBaseController : UIControllerBase
{

    public UITexture RewardUnitImg;
    public GameObject Item1;
    public GameObject Item2;
    public GameObject Item3;

public GameObject ItemIconBase;

    public UILabel StageCount;
    public UILabel RewardData;


    [HideInInspector]
    public bool _init = false;

    [HideInInspector]
    public bool isShowTexture = false;

    void Update () {
		if (!_init)
        {
            Init();
        }
	}

    void OnDisable()
    {
        _init = false;
    }

    /// <summary>
    /// An override must set _init to true, or Update keeps calling it on every frame.
    /// </summary>
    public virtual void Init(){
			_init = true;
		}
}
