//バトル敗北時のコンティニュー画面用プレタスク: コンティニューでの回復内容を取得する
public class EventBattleResultContinuePagePretask : ConnectionTask
{
	/// <summary>
	/// Null when created without a result, in which case whatever BattleResultModel is already
	/// stored stays in place.
	/// </summary>
	private readonly BattleResultModel result;

	public EventBattleResultContinuePagePretask()
	{
	}

	public EventBattleResultContinuePagePretask(BattleResultModel result)
	{
		this.result = result;
	}

	public override void OnStartConnection()
	{
		if (result != null)
		{
			// Stores the result before the request, so the continue page can read it as soon as
			// the task ends.
			Singleton<DataBase>.Instance.SetModel<BattleResultModel>(result);
		}
		AddApiRequest(MsgPackDataAPI.CreateConnection<BattleContinueRes>("/battle/get_battle_continue_data", OnReceiveContinueData));
	}

	private void OnReceiveContinueData(BattleContinueRes res)
	{
		// On failure only a warning is logged and no continue model is stored.
		if (res.header.IsSuccess())
		{
			Singleton<DataBase>.Instance.SetModel<BattleContinueModel>(res.battleContinue);
		}
		else
		{
			UnityEngine.Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
