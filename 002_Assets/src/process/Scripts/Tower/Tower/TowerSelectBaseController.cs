/*
 * Base for tower selection entries, using the same lazy scheme: Update calls the virtual Init
 * until _init is set, and OnDisable clears the flag so the entry is refilled on each enable.
 */
using UnityEngine;

/// <summary>
/// Tower selection base controller.
/// </summary>
public class TowerSelectBaseController : UIControllerBase
{

    public UITexture RewardUnitImg;
    public UITexture TowerImg;
    public UILabel TowerTitle;

    [HideInInspector]
    public bool _init = false;

    [HideInInspector]
    public bool isShowTexture = false;

    public int TowerMstId;

    void Update() {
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
