/// <summary>
/// A result step that, when shown, lets the UI camera take events on the 2D popup and default
/// layers and then runs the page controller's Step_7, without activating its own GameObject as the
/// base Show does; a click calls Step7_Restart, and Competition and Joint battles skip the step.
/// </summary>
public class QuestResultSnsController : QuestResultStepController
{
	public override void Show()
	{
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask
			= (1 << Config.LAYER_2DPOPUP) | (1 << Config.LAYER_DEFAULT);
		resultPageController.Step_7();
	}

	public override void OnClick()
	{
		resultPageController.Step7_Restart();
	}

	public override bool IsSkip()
	{
		var isSkip = false;
		var battleSelectedModel = BattleSelectedModel.Get();

		if (battleSelectedModel.battleType == BattleType.Competition
			|| battleSelectedModel.battleType == BattleType.Joint)
		{
			isSkip = true;
		}

		return isSkip;
	}
}
