/*
 * Each time the page is enabled, it rebuilds the ranking rows from the RealtimeRankingModel and
 * fills the reward popup. It then lists the rewards of the selected popup entry. A change in the
 * popup rebuilds the reward list through the same method. Rows are copies of the base prefabs, and
 * the old rows are destroyed before the new ones are added.
 */
using UnityEngine;

/// <summary>
/// 競争・共闘クエストの友達ランキングページ(events/event_quest_ranking_page)。ランキングと、選んだ距離の報酬を並べる
/// </summary>
public class EventQuestFriendRankingPageController : UIControllerBase
{
	public UIGrid RankingGrid;
	public GameObject RankingBase;
	public PopupListController RewardPopupList;
	public UILabel RewardRangeLabel;
	public UIGrid RewardGrid;
	public GameObject RewardBase;
	public GameObject ReturnButton;

	void OnEnable()
	{
		RegistUIButton(ReturnButton, "OnReturnButtonClicked");
		RealtimeRankingModel ranking = Singleton<DataBase>.Instance.GetModel<RealtimeRankingModel>();
		foreach (Transform child in RankingGrid.transform)
		{
			Destroy(child.gameObject);
		}
		foreach (RankingListModel ranker in ranking.rankingList)
		{
			GameObject row = NGUITools.AddChild(RankingGrid.gameObject, RankingBase);
			RankingUnitBaseController controller = row.GetComponent<RankingUnitBaseController>();
			controller.rankerData = ranker;
			controller.Init();
		}
		// The grid lays out the new rows on its next update instead of at once.
		RankingGrid.repositionNow = true;

		RewardPopupList.InitPopupList(ranking, null);
		EventDelegate.Add(RewardPopupList.GetComponent<UIPopupList>().onChange, ShowRewards);
		ShowRewards();
	}

	/// <summary>選んだ距離の報酬を並べる</summary>
	private void ShowRewards()
	{
		foreach (Transform child in RewardGrid.transform)
		{
			Destroy(child.gameObject);
		}
		EventQuestRankingRewardListModel selected = RewardPopupList.GetSelectedModel();
		// With nothing selected, the reward grid stays empty and the range label keeps its last
		// text.
		if (selected == null) return;
		RewardRangeLabel.text = RewardPopupList.GetLabel(selected);
		foreach (EventQuestRankingRewardModel reward in selected.rewardList)
		{
			GameObject row = NGUITools.AddChild(RewardGrid.gameObject, RewardBase);
			EventQuestRankingRewardInfoBaseController controller = row.GetComponent<EventQuestRankingRewardInfoBaseController>();
			controller.model = reward;
			controller.Init();
		}
		RewardGrid.repositionNow = true;
	}

	/// <summary>詳細ページへ戻る(このページは閉じる)</summary>
	private void OnReturnButtonClicked()
	{
		string page = PageRoot.PopHistory(false);
		Singleton<PageSwitchManager>.Instance.SwitchPage(page, PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Reload, null, null);
		PageRoot.PopHistory(true);
	}
}
