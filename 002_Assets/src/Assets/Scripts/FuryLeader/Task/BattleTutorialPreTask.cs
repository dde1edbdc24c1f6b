//チュートリアルバトル用プレタスク: チュートリアルのクエスト(90001～90004)のバトルデータを取得する
public class BattleTutorialPreTask : BattlePagePretask
{
	private readonly int questId;

	/// <summary>
	/// The quest id is held until the task starts, because the shared selection is written only
	/// then.
	/// </summary>
	public BattleTutorialPreTask(int questId)
	{
		this.questId = questId;
	}

	public override void OnStartConnection()
	{
		BattleSelectedModel bsm = BattleSelectedModel.Get();
		// Normal routes to the default endpoint, e.g. quest 90001 asks for step 1 of that quest
		// with the current party.
		bsm.battleType = BattleType.Normal;
		bsm.questId = questId;
		bsm.questStepId = 1;
		base.OnStartConnection();
	}
}
