/*
 * Shows the quest's dropped items in a grid under a treasure box that opens after waitSec. Start
 * fills the count label and adds one dropItemBase child per item; the box animation runs only when
 * at least one item was obtained. A tap while _isPlayingAnimation is set snaps the panel tween to
 * its end, and a later tap blocks input and moves on. PvP and Tower battles, or an active quick
 * skip, bypass the step.
 */
using UnityEngine;
using System.Collections;

public class QuestResultDropItemController : QuestResultStepController {

	public UITweener panelTween;
	public UILabel itemCountLabel;
	public UIGrid dropItemGrid;
	public GameObject dropItemBase;
	public GameObject opendTreasureBox;
	public GameObject closedTreasureBox;
	public Animation treasureBoxAnim;
	public GameObject QuickSkip;
	
	public UIGradientLabel title;
	
	private bool _isPlayingAnimation;

	public float waitSec = 1.0f;

	#region MonoBehaviour methods

	void Awake() {
		if(QuickSkip != null) {
			RegistUIButton(QuickSkip, "OnQuickSkipClicked");
		}
	}

	public void OnQuickSkipClicked() {
		SoundManager.Instance.StopSE();

		// Sets the result page's quick skip state, which IsSkip reads back through
		// GetQuickSkipState.
		resultPageController.SendMessage("SetQuickSkipState", true, SendMessageOptions.DontRequireReceiver);
		this.GoNext();
	}

	void Start() {
		
		BattleSelectedModel battleSelectedModel = DataBase.Instance.GetModel<BattleSelectedModel>();
		if (battleSelectedModel.battleType == BattleType.Competition ||
		    battleSelectedModel.battleType == BattleType.Joint) {
			title.text = Daldatra.Localization.getText ("text_15_1786"); //"配達完了"と表記する。
		}
		
		BattleEffectModel effectModel = DataBase.Instance.GetModel<BattleEffectModel>();
		
		itemCountLabel.text = string.Format(Daldatra.Localization.getText("text_present_count"), effectModel.obtainedItems.Length);
		

		this.closedTreasureBox.SetActive(true);
		if(effectModel.obtainedItems.Length > 0) {
			StartCoroutine("latePlayTreasureAnimation");
		}
		
		
		// The grid is emptied before the items are added, so earlier children never mix with this
		// result's items.
		GameObjectUtility.ClearChildren(this.dropItemGrid.gameObject); 
		foreach(RewardItemEffectModel itemEffectModel in effectModel.obtainedItems) {
			
			GameObject model = GameObjectUtility.AddChild(this.dropItemGrid.gameObject, this.dropItemBase);
			RegistUIButton(model, "OnClick");
			model.GetComponent<DropItemBaseController>().Init(itemEffectModel);
		}
		this.dropItemGrid.Reposition();

		_isPlayingAnimation = true;
	}
	
	IEnumerator latePlayTreasureAnimation() {
		
		// playAutomatically is turned off so the clip waits until the box has switched to the
		// opened model.
		treasureBoxAnim.playAutomatically = false;
		
		yield return new WaitForSeconds(waitSec);
		closedTreasureBox.SetActive(false);
		opendTreasureBox.SetActive(true);
		
		treasureBoxAnim.Play();
	}
	#endregion

	#region implemented abstract members of QuestResultStepController
	public override void OnClick ()
	{
		// The first tap only ends the animation; the next tap leaves the step.
		if(_isPlayingAnimation == true) {
			ForceFinishAnimation();
		} else {
			resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			GoNext();
		}
	}

	public override  bool IsSkip() {
		if(resultPageController.GetQuickSkipState() == true) return true;

		var battleSelectedModel = BattleSelectedModel.Get ();
		
		bool isSkip = false;
		switch(battleSelectedModel.battleType) {
		case BattleType.Pvp:
		case BattleType.Tower:
			isSkip = true;
			break;
		}
		return isSkip;
	}

	#endregion

	/// <summary>
	/// Clears the playing flag and opens input on the 2D popup and default layers, the same end
	/// state ForceFinishAnimation produces.
	/// </summary>
	public void OnFinishOpenAnimation() {
		_isPlayingAnimation = false;
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;
	}
	
	private void ForceFinishAnimation() {
		panelTween.enabled = false;
		// Sample(1.0f, true) puts the tween at its end state at once.
		panelTween.Sample(1.0f, true);
		_isPlayingAnimation = false;
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;
	}
}
