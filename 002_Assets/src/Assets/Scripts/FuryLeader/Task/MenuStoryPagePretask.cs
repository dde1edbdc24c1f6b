/*
 * Requests the flashback quest list each time the story page opens and caches it in DataBase as
 * ChapterListModel. When the header reports failure, it logs the status and message and stores
 * nothing.
 */
using UnityEngine;

/// <summary>
/// シナリオページのプリタスク
/// </summary>
public class MenuStoryPagePretask : ConnectionTask
{
	// ============================================================
	// ■ class method
	// ============================================================
	/// <summary>コンストラクタです</summary>
	public MenuStoryPagePretask() : base()
	{
	}

    // ============================================================
	// ■ task method
	// ============================================================
	/// <summary>通信開始時の処理です</summary>
	public override void OnStartConnection()
	{
		AddApiRequest(MsgPackDataAPI.CreateConnection<QuestFlashBackQuestListRes>("/quest/flashBackQuestList", OnReceiveQuestFlashBackQuestList));
	}

	private void OnReceiveQuestFlashBackQuestList(QuestFlashBackQuestListRes res)
	{
		if (res.header.IsSuccess())
		{
			// The data is stored under the ChapterListModel type, so readers fetch it with
			// GetModel<ChapterListModel>.
			Singleton<DataBase>.Instance.SetModel<ChapterListModel>(res.questFlashBackQuestList);
		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
}
