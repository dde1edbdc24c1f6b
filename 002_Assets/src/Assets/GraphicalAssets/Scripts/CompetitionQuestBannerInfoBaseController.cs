/*
 * Fills an event top-page banner for a competition quest: the title, the player's distance, the
 * dates the base class counts down from, and the first reward tier not yet obtained. Awake
 * registers the banner click. The click records the quest in BattleSelectedModel and switches to
 * the event quest detail page.
 */
using UnityEngine;
using System;
using Daldatra;

/// <summary>
/// 競争クエスト目標の出力を行います。
/// </summary>
public class CompetitionQuestBannerInfoBaseController : EventQuestTopPageBannerBaseController
{
    public UISprite DayIcon;
    public UILabel NextRewardDistance;
    public UILabel MaxDistance;
    public GameObject RewardArea;
    public GameObject RewardIconContainer;
    public GameObject ItemIconBase;

    public CompetitionQuestDataModel model
    {
        get;
        set;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Awake()
    {
        RegistUIButton(gameObject, "OnBannerClicked");
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public override void Init()
    {
        // クエスト名
        QuestTitle.text = model.competitionQuestName;
        MaxDistance.text = model.userDistance + "m";
        endDate = DateTime.Parse(model.endDate);
        // The base Update counts down to clientEndDate, which is local time plus the server's
        // remaining seconds; secondLeft 3600 gives one hour from now.
        clientEndDate = DateTime.Now.AddSeconds(model.secondLeft);

        // 次の報酬を設定
        foreach (CompetitionQuestTargetDistanceModel distanceModel in model.targetDistance)
        {
            // Tiers are scanned in array order and only each tier's first item is checked, so the
            // first tier with an unobtained first item becomes the next reward. If every tier is
            // obtained, no icon is added and RewardArea is left as it was.
            if (!distanceModel.distanceItem[0].wasObtained)
            {
                NextRewardDistance.text = Localization.getText("text_13_671") + distanceModel.distance + Localization.getText("text_13_672");
                GameObject itemIconObject = NGUITools.AddChild(RewardIconContainer, ItemIconBase);
                ItemIconController itemIconController = itemIconObject.GetComponent<ItemIconController>();
                itemIconController.CategoryId = distanceModel.distanceItem[0].itemType;
                itemIconController.ObjectId   = distanceModel.distanceItem[0].itemId;
                itemIconController.CardImg = distanceModel.distanceItem[0].unitImg;
                itemIconController.Init();

                RewardArea.SetActive(true);
                break;
            }
        }
    }

    private void OnBannerClicked()
    {
        // Ignores clicks that arrive before model is assigned.
        if(model == null)
        {
            return;
        }

        BattleSelectedModel selectedModel = BattleSelectedModel.Get();
        selectedModel.battleType = BattleType.Competition;
        selectedModel.questId = model.competitionQuestId;
        PageSwitchManager.Instance.SwitchPage("events/event_quest_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EventQuestDetailPagePretask());
    }
}
