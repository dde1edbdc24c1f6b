/*
 * Defines two tower stage controllers. The base class wires StageButton to OnStageStartClicked,
 * which raises onStageStartCb with this GameObject. Neither class calls Init itself, so the owner
 * must call it. The list variant registers StageButton with "OnBossButtonClicked" instead, and
 * calls SetAtlasTexture(false) each time it is enabled.
 */
using UnityEngine;

public class TowerStageBaseController : UIControllerBase
{
    public GameObject StageButton;

    public TowerStageDataModel StepData;

    public bool _init = false;

    public delegate void OnStageStart(GameObject sender);
    public event OnStageStart onStageStartCb;

    void Awake()
    {
        RegistUIButton(StageButton, "OnStageStartClicked");
    }

    /// <summary>
    /// Clearing the flag on disable lets an owner tell when an entry needs to be initialised again.
    /// </summary>
    void OnDisable () {
        _init = false;
    }

    public void OnStageStartClicked()
    {
		if(onStageStartCb != null)
		{
			onStageStartCb(gameObject);
		}
    }

    public virtual void Init()
    {
    }
}

public class TowerStageListBaseController : TowerStageBaseController
{
	void Awake()
	{
		// Unlike the base Awake, this checks for a missing button before registering it.
		if (StageButton != null)
		{
			RegistUIButton(StageButton, "OnBossButtonClicked");
		}
	}

	void OnEnable()
	{
		// 顔画像REF（Tower画面の表示向け）
        SetAtlasTexture(false);
	}

    /// <summary>
    /// Only marks the entry as initialised; the base version does nothing.
    /// </summary>
    public override void Init()
    {
        _init = true;
    }
}
