/*
 * Fills a joint-quest banner from its model and opens the joint quest's detail page when pressed.
 * Init shows the name, the user's distance in metres and the end date, then the next reward: the
 * first target distance whose first reward item is not obtained. model must be set before Init
 * runs, and a click with no model does nothing.
 */
using UnityEngine;
using System;
using Daldatra;

/// <summary>
/// 共闘クエストのバナー情報: 名前、残り時間、次の報酬。押すと共闘クエスト詳細へ
/// </summary>
public class JointQuestBannerInfoBaseController : EventQuestTopPageBannerBaseController
{
    public UILabel NextRewardDistance;
    public UILabel MaxDistance;
    public GameObject RewardArea;
    public GameObject RewardIconContainer;
    public GameObject ItemIconBase;

    public JointQuestDataModel model
    {
        get;
        set;
    }

    public void Awake()
    {
        RegistUIButton(gameObject, "OnBannerClicked");
    }

    public override void Init()
    {
        QuestTitle.text = model.jointQuestName;
        MaxDistance.text = model.userDistance + "m";
        endDate = DateTime.Parse(model.endDate);
        clientEndDate = endDate;

        // Targets are read in the model's order and the loop stops at the first unclaimed one, so
        // at most one icon is added. If all are claimed, the reward area and label are left as
        // they were.
        foreach (CompetitionQuestTargetDistanceModel distanceModel in model.targetDistance)
        {
            if (!distanceModel.distanceItem[0].wasObtained)
            {
                NextRewardDistance.text = Localization.getText("text_13_671") + distanceModel.distance + Localization.getText("text_13_672");
                GameObject itemIconObject = NGUITools.AddChild(RewardIconContainer, ItemIconBase);
                ItemIconController itemIconController = itemIconObject.GetComponent<ItemIconController>();
                itemIconController.CategoryId = distanceModel.distanceItem[0].itemType;
                itemIconController.ObjectId = distanceModel.distanceItem[0].itemId;
                itemIconController.CardImg = distanceModel.distanceItem[0].unitImg;
                itemIconController.Init();
                RewardArea.SetActive(true);
                break;
            }
        }
    }

    private void OnBannerClicked()
    {
        if (model == null)
        {
            return;
        }
        // The shared battle selection is set to a joint battle for this quest before the page
        // switch.
        BattleSelectedModel selectedModel = BattleSelectedModel.Get();
        selectedModel.battleType = BattleType.Joint;
        selectedModel.jointQuestId = model.jointQuestId;
        PageSwitchManager.Instance.SwitchPage("events/event_quest_joint_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean);
    }
}
