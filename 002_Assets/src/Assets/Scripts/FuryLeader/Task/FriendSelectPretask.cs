/*
 * Fetches battle partner candidates before the friend select page opens. Unless it was constructed
 * with isLocalPush true, it clears the cached PartnerDataModel[], requests a new list, and fills
 * the request's quest fields from BattleSelectedModel according to the battle type. The success
 * handler queues each partner's leader icon. The error handler records an OnErrorModel for Daily
 * and Competition battles and logs the server status.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// フレンド選択ページのプリタスク
/// </summary>
public class FriendSelectPretask : ConnectionTask
{
	/// <summary>
	/// When true, OnStartConnection returns at once: no request is made and the cached partner list
	/// is not deleted.
	/// </summary>
	bool noServer;

	public FriendSelectPretask(bool isLocalPush = false)
	{
		this.noServer = isLocalPush;
	}

	public override void OnStartConnection()
	{
		if (noServer)
		{
			return;
		}
		BattleSelectedModel battleInfo = BattleSelectedModel.Get();

		Singleton<DataBase>.Instance.DeleteModel<PartnerDataModel[]>();
		SearchPartnerRequest api = GetData<SearchPartnerRequest, PartnerDataModel[]>(onReceivePartnerInfo, false);
		api.SetOnError(onErrorPartnerInfo);
		// Normal and Daily pass the quest id and step id, Mass passes only the mass id, and
		// Competition passes only the quest id. Other types only log a warning and set nothing.
		switch (battleInfo.battleType)
		{
			case BattleType.Normal:
				api.SetQuestId(battleInfo.questId, battleInfo.questStepId);
				break;
			case BattleType.Mass:
				api.SetMassId(battleInfo.massId);
				break;
			case BattleType.Daily:
				api.SetDayQuestId(battleInfo.questId, battleInfo.questStepId);
				break;
			case BattleType.Competition:
				api.SetCompetitionQuestId(battleInfo.questId);
				break;

			default:
				Debug.LogWarning("unsupported battle type: " + battleInfo.battleType);
				break;
		}
	}

	private void onReceivePartnerInfo(PartnerDataModel[] model)
	{
		List<string> textureNameList = new List<string>();
		foreach (PartnerDataModel pm in model)
		{
			textureNameList.Add(pm.leaderUnit.img + ".png");
		}

		AddTextureList("unit/icon", textureNameList);
	}

	private void onErrorPartnerInfo(MsgPackDataHeader header)
	{
		BattleSelectedModel battleInfo = BattleSelectedModel.Get();

		// Only Daily and Competition failures are stored in DataBase, tagged EventQuest and
		// CompetitionQuest respectively; failures for other types are only logged.
		if (battleInfo.battleType == BattleType.Daily)
		{
			OnErrorModel errorModel = ScriptableObject.CreateInstance<OnErrorModel>();
			errorModel.header = header;
			errorModel.category = OnErrorModel.ErrorCategory.EventQuest;
			Singleton<DataBase>.Instance.SetModel<OnErrorModel>(errorModel);
		}

		if (battleInfo.battleType == BattleType.Competition)
		{
			OnErrorModel errorModel = ScriptableObject.CreateInstance<OnErrorModel>();
			errorModel.header = header;
			errorModel.category = OnErrorModel.ErrorCategory.CompetitionQuest;
			Singleton<DataBase>.Instance.SetModel<OnErrorModel>(errorModel);
		}

		Debug.LogWarning("server error: [" + header.status + "]" + header.errorMessage);
	}
}
