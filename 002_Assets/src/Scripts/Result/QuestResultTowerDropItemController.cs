/*
 * Shows the reward for clearing a Tower battle. Start fills the grid with one reward item and
 * starts a coroutine that swaps the closed box for the open one and plays its animation after
 * waitSec. While _isPlayingAnimation is set, a click forces the panel tween to its end. Once that
 * flag is cleared, a click blocks input and advances through GoNext.
 */
using System;
using System.Collections;
using UnityEngine;

public class QuestResultTowerDropItemController : QuestResultStepController
{

	public UITweener panelTween;										// 全体のアニメーション

	public UILabel itemCountLabel;									// アイテム個数ラベル

	public UIGrid dropItemGrid;										// アイテムグリッド
	public GameObject dropItemBase;									// アイテム予備
	public GameObject opendTreasureBox;
	public GameObject closedTreasureBox;
	public Animation treasureBoxAnim;
	public GameObject QuickSkip;
	public UIGradientLabel title;
	public Transform TransUnit;
	public float waitSec = 1f;

	public GameObject SpriteDotBg;
	/// <summary>
	/// Set at the end of Start and cleared by OnFinishOpenAnimation or ForceFinishAnimation;
	/// OnClick uses it to choose between finishing the animation and advancing.
	/// </summary>
	private bool _isPlayingAnimation;

	void Awake()
	{
		// The quick-skip button is optional and is wired only when it is assigned.
		if (QuickSkip != null)
		{
			RegistUIButton(QuickSkip,
				"OnQuickSkipClicked",
				UIButtonMessage.Trigger.OnClick);
		}
	}

	public void OnQuickSkipClicked()
	{
		Singleton<SoundManager>.Instance.StopSE();
		// With DontRequireReceiver, no error is raised if the page controller has no
		// SetQuickSkipState handler.
		resultPageController.SendMessage("SetQuickSkipState",
			true,
			SendMessageOptions.DontRequireReceiver);
		GoNext();
	}

	#region コールバック

	void Start()
	{
		var battleSelectedModel = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
		if (battleSelectedModel.battleType == BattleType.Competition ||
		    battleSelectedModel.battleType == BattleType.Joint)
		{
			title.text = Daldatra.Localization.getText("text_15_1786");
		}
		var battleEffectModel = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();
		closedTreasureBox.SetActive(true);
		// The closed box stays visible until the coroutine swaps it for the opened one.
		StartCoroutine ("latePlayTreasureAnimation");
		itemCountLabel.text = String.Empty;

		// Clearing first keeps the grid at exactly one item; Reposition after adding it lays the
		// grid out again.
		GameObjectUtility.ClearChildren (dropItemGrid.gameObject);
		var itemObject = GameObjectUtility.AddChild(dropItemGrid.gameObject, dropItemBase);
		// Routes clicks on the item to this step's OnClick.
		RegistUIButton(itemObject, "OnClick", UIButtonMessage.Trigger.OnClick);
		itemObject.GetComponent<TowerItemBaseController>().Init(battleEffectModel.clearCompReward);
		dropItemGrid.Reposition ();

		_isPlayingAnimation = true;
	}

	private IEnumerator latePlayTreasureAnimation()
	{
		// Keeps the animation from starting by itself, so it plays only through the later Play
		// call.
		treasureBoxAnim.playAutomatically = false;
		yield return new WaitForSeconds(waitSec);
		closedTreasureBox.SetActive(false);
		opendTreasureBox.SetActive(true);
		treasureBoxAnim.Play();
	}

	public override void OnClick()
	{
		if (_isPlayingAnimation)
		{
			ForceFinishAnimation();
		}
		else
		{
			// Input is blocked before advancing, so a second click cannot call GoNext again.
			resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask
				= 1 << Config.LAYER_NONE;
			GoNext();
		}
	}

	public override bool IsSkip()
	{
		if (resultPageController.GetQuickSkipState()) return true;

		var battleSelectedModel = BattleSelectedModel.Get();
		// The step is skipped by default; only Tower battles show it.
		var isSkip = true;
		switch (battleSelectedModel.battleType)
		{
			case BattleType.Tower:
				isSkip = false;
				break;
		}
		return isSkip;
	}

	#endregion

	#region コールバック

	public void OnFinishOpenAnimation()
	{
		_isPlayingAnimation = false;
		// Restores input the same way ForceFinishAnimation does, so the next click advances.
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask
			= (1 << Config.LAYER_2DPOPUP) | (1 << Config.LAYER_DEFAULT);
	}

	void ForceFinishAnimation()
	{
		panelTween.enabled = false;
		// Sampling at factor 1 puts the tween straight into its finished state.
		panelTween.Sample(1, true);
		_isPlayingAnimation = false;
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask
			= (1 << Config.LAYER_2DPOPUP) | (1 << Config.LAYER_DEFAULT);
	}

	#endregion

}
