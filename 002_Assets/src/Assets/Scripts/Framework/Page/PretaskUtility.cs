// Pretasks of the pages that banners and links lead to.
public static class PretaskUtility
{
	// null for a page without one (summon pages).
	public static ConnectionTask getPagePretask(string page)
	{
		// Reads BattleSelectedModel on every call, so the area and quest pretasks get the ids of
		// the last battle selection.
		BattleSelectedModel bsm = BattleSelectedModel.Get();
		// Matches the exact resource path. Any path not listed here, such as the summon pages,
		// yields null.
		switch (page)
		{
		case "home_page":
			return new HomePagePretask();
		case "area_page":
			return new AreaPagePretask(bsm.fieldId, bsm.worldId, false);
		case "quest_selection_page":
			return new QuestSelectionPagePretask(bsm.areaId, false, bsm.questId);
		case "events/event_quest_top_page":
			return new EventQuestTopPagePretask();
		case "events/event_quest_detail_page":
			return new EventQuestDetailPagePretask();
		case "shop_top_page":
			return new ShopTopPagePretask();
		case "present_box_page":
			return new PresentBoxPagePretask();
		case "material_page":
			return new MaterialPagePretask();
		case "mission_top_page":
			return new MissionTopPagePretask();
		case "friend_list_page":
			return new FriendListPagePretask();
		case "pentagram_page":
			return new PentagramPagePretask();
		case "tower_pages/tower_page":
			return new TowerPagePretask();
		case "pvp_pages/pvp_pages_match":
			return new PvpMainPagePretask();
		default:
			return null;
		}
	}
}
