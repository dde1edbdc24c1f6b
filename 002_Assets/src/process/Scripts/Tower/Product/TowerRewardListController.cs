/*
 * Base controller for the tower reward list: the close button raises onTowerRewardCloseCb, and
 * Update calls the virtual Init once per enable, because OnDisable clears _init.
 */
using UnityEngine;

// 報酬一覧表示

public class TowerRewardListController : UIControllerBase
{

    public UILabel TowerName;


    public GameObject RewardCloseButton;

    public UIGrid rewardSubGrid;
    public GameObject rewardSubBase;
    public GameObject rewardSubBase2;
    public GameObject rewardSubBase3;

    private bool _init = false;

    public delegate void OnTowerRewardClose();
    public event OnTowerRewardClose onTowerRewardCloseCb;


    void Awake()
    {
        RegistUIButton(RewardCloseButton, "OnRewardCloseClicked");
    }

    void OnDisable()
    {
        _init = false;
    }

    void Update () {
		

        if(!_init)
        {
            Init();
        }
	}

    /// <summary>
    /// The base version only sets the flag; an override that does not set _init to true runs again
    /// on every frame.
    /// </summary>
    public virtual void Init()
    {
        _init = true;
    }

    void OnRewardCloseClicked()
    {
        if (onTowerRewardCloseCb != null)
        {
            onTowerRewardCloseCb();
        }
    }
}
