/*
 * Turns off recording, advances at once through KamcordWasClosed, and shows the Kamcord view.
 * IsSkip skips the step whenever recording is disabled; otherwise it clears the result page's
 * quick skip state.
 */
using UnityEngine;
using Daldatra;

public class QuestResultEveryPlayController : QuestResultStepController {

	// Use this for initialization
	void Start () {
	
		KamcordManager.Instance.isRecordingEnabled = false;
		KamcordWasClosed ();
		Kamcord.ShowView();
		
	}
	
	#region implemented abstract members of QuestResultStepController
	public override  bool IsSkip() {
		bool isSkip = ! KamcordManager.Instance.isRecordingEnabled;
		if(isSkip == false) resultPageController.SendMessage("SetQuickSkipState", false, SendMessageOptions.DontRequireReceiver);
		return isSkip;
	}
	
	public override void OnClick ()
	{
	}

	#endregion 
	
	
	public void KamcordWasClosed() {
		GoNext();
	}
}
