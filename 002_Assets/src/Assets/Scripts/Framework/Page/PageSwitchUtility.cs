// Page switches into and out of the battle.
public static class PageSwitchUtility
{
	// The battle of BattleSelectedModel.
	public static void GotoBattleScene()
	{
		PageSwitchManager.Instance.SwitchScene("battle_scene", "battle_page", PageSwitchManager.Effect.Loading, new BattlePagePretask());
	}

	// Back to the list the battle was chosen from.
	public static void ReturnFromBattleScene()
	{
		BattleSelectedModel bsm = BattleSelectedModel.Get();
		string page;
		ConnectionTask task;
		switch (bsm.battleType)
		{
		case BattleType.Daily:
			page = "events/daily_quest_detail_page";
			task = new DailyQuestDatailPagePretask();
			break;
		case BattleType.Joint:
		case BattleType.Competition:
		case BattleType.Mass:
			page = "events/event_quest_detail_page";
			task = new EventQuestDetailPagePretask();
			break;
		case BattleType.Pvp:
			page = "pvp_pages/pvp_pages_match";
			task = new PvpMainPagePretask();
			break;
		case BattleType.Tower:
			page = "tower_pages/tower_page";
			task = new TowerPagePretask();
			break;
		default:
			page = "quest_selection_page";
			task = new QuestSelectionPagePretask(bsm.areaId);
			break;
		}
		PageSwitchManager.Instance.SwitchScene("main_scene", page, PageSwitchManager.Effect.Loading, task);
	}

	// Drops page from the top of the history, however many times it is there.
	public static void ClearTheHistoryRecursively(string page)
	{
		while (PageRoot.PeekHistory() == page)
		{
			PageRoot.PopHistory();
		}
	}
}
