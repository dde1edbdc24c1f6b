/*
 * Fills an event top-page banner for a daily quest: the title, the comment, a weekday icon chosen
 * by dayQuestType, the deadline the base class counts down to, and the completion reward icon. The
 * reward icon carries a GET mark when the quest is complete. Types below 8 are weekday quests and
 * type 8 is an achievement-style quest, and MustDisplayGetMark applies a different completion test
 * to each. Awake registers the banner click. The click stores the model in DataBase and the quest
 * in BattleSelectedModel, then switches to the daily quest detail page.
 */
using UnityEngine;
using System;
using Daldatra;

/// <summary>
/// デイリークエスト目標の出力を行います。
/// </summary>
public class DailyQuestBannerInfoBaseController : EventQuestTopPageBannerBaseController
{
    public UISprite DayIcon;
    public GameObject RewardIconContainer;
    public GameObject ItemIconBase;
    public UISprite RewardIconTitle;
    public string MonIconName;
    public string TueIconName;
    public string WedIconName;
    public string ThuIconName;
    public string FriIconName;
    public string SatIconName;
    public string SunIconName;
    public string OtherIconName;
    public string _eventEndTime;
    
    public DayQuestDataModel model
    {
        get;
        set;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Awake()
    {
        RegistUIButton(gameObject, "OnDailyBannerInfoClicked");
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public override void Init()
    {
        // クエスト名
        QuestTitle.text = model.dayQuestName;

        // サブタイトル
        SubTitle.text = string.Empty;

        SubTitle.text = model.dayQuestComment;

        // 締め切り時刻
        endDate = DateTime.Parse("23:59:59");
        // Parsing "23:59:59" gives that time on today's date. The visible countdown uses
        // clientEndDate instead, which is local now plus secondLeft; 600 gives ten minutes from
        // now.
        clientEndDate = DateTime.Now.AddSeconds(model.secondLeft);

        // Each weekday type picks its inspector-set sprite name. Only the Other type also replaces
        // endDate with the model's own end date. A type with no case leaves DayIcon unchanged.
        switch (model.dayQuestType)
        {
            case (int)EventQuestTopPageController.DailyQuestType.Sun:
                DayIcon.spriteName = SunIconName;
                break;
            case (int)EventQuestTopPageController.DailyQuestType.Mon:
                DayIcon.spriteName = MonIconName;
                break;
            case (int)EventQuestTopPageController.DailyQuestType.Tue:
                DayIcon.spriteName = TueIconName;
                break;
            case (int)EventQuestTopPageController.DailyQuestType.Wed:
                DayIcon.spriteName = WedIconName;
                break;
            case (int)EventQuestTopPageController.DailyQuestType.Thu:
                DayIcon.spriteName = ThuIconName;
                break;
            case (int)EventQuestTopPageController.DailyQuestType.Fri:
                DayIcon.spriteName = FriIconName;
                break;
            case (int)EventQuestTopPageController.DailyQuestType.Sat:
                DayIcon.spriteName = SatIconName;
                break;
            case (int)EventQuestTopPageController.DailyQuestType.Other:
                DayIcon.spriteName = OtherIconName;
				endDate = DateTime.Parse(model.endDate);
                break;
        }

        // Reward kind 2 switches the reward heading sprite; other kinds keep the prefab's sprite.
        if (model.rewardKind == 2)
        {
            RewardIconTitle.spriteName = "comp_item";
        }

        // _eventEndTime holds the deadline as text: a fixed end of day for most types, and the
        // model's endDate string for type 8.
        _eventEndTime = "23:59:59";
        if (model.dayQuestType == 8)
        {
            _eventEndTime = model.endDate;
        }

        // コンプ報酬
        GameObject itemIconObject = NGUITools.AddChild(RewardIconContainer, ItemIconBase);
        ItemIconController itemIconController = itemIconObject.GetComponent<ItemIconController>();
        itemIconController.CategoryId = model.clearCompReward.itemType;
        itemIconController.ObjectId = model.clearCompReward.itemId;
        itemIconController.CardImg = model.clearCompReward.unitImg;
        // isGet is 1 or 0 from the completion test below.
        itemIconController.isGet = MustDisplayGetMark(model) ? 1 : 0;
        itemIconController.Init();
    }

    /// <summary>
    /// コンプしているかどうかチェックして"GET"マークを表示すべきかを判定します。
    /// </summary>
    /// <param name="model">イベントクエストのモデル</param>
    /// <returns>"GET"マークを表示するのであれば<c>true</c>、そうでなければ<c>false</c>を返します。</returns>
    private bool MustDisplayGetMark(DayQuestDataModel model)
    {
        // Weekday types need every difficulty at status 3. An empty difficulties array counts as
        // complete.
        if (model.dayQuestType < 8)
        {
            // すべての難易度でコンプしていればクリア
            foreach(var quest in model.difficulties)
            {
                if(quest.status != 3)
                {
                    return false;
                }
            }
            return true;
        }

        if (model.dayQuestType == 8)
        {
            // 実績型はアイテム入手数がすべて揃っていればクリア
            foreach(var quest in model.difficulties)
            {
                // Only counts are compared: 2 obtained of 3 obtainable fails, while equal lengths
                // pass.
                if(quest.obtainedItem.Length != quest.obtainableItem.Length)
                {
                    return false;
                }
            }
            return true;
        }

        // 未知のタイプのデイリークエストが指定されると、"GET"マークを出さない(= "コンプした"と判断しない)。
        return false;
    }

    private void OnDailyBannerInfoClicked()
    {
        if (model == null)
        {
            return;
        }

        BattleSelectedModel selectedModel = BattleSelectedModel.Get();
        selectedModel.battleType = BattleType.Daily;
        selectedModel.questId = model.dayQuestId;
        // The model is stored in DataBase before the page switch, so it is already in place while
        // the detail page loads.
        DataBase.Instance.SetModel(model);
        PageSwitchManager.Instance.SwitchPage("events/daily_quest_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new DailyQuestDatailPagePretask());
    }
}
