/*
 * Shows the quest name from BattleDataModel as the result title, and moves to the next step when
 * its tween finishes.
 */
using UnityEngine;

public class QuestResultBaseController : QuestResultStepController {
	
	public UILabel title;

	void Start() {
		BattleDataModel battleData = DataBase.Instance.GetModel<BattleDataModel>();
		title.text = battleData.questName;
	}

	public void OnFinishTween() {
		this.GoNext ();
	}
	
	#region implemented abstract members of QuestResultStepController
	public override void Hide ()
	{
	}
	#endregion

}
