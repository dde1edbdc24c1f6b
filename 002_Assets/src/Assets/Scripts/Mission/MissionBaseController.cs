/*
 * Draws one mission card and forwards taps on the card and on its get button as events carrying
 * the card's GameObject. Init fills the name and the first reward, then sets the lock cover, get
 * button and received mark from the mission level and status. CurrentLevel must be set before Init
 * because the lock decision reads it.
 */
using System;
using UnityEngine;

// One mission card of mission_top_page / mission_history_page: name, reward, and the get button once achieved.
public class MissionBaseController : UIControllerBase
{
    /// <summary>
    /// Status values in condition.status: 1 is achieved but not yet received, 2 is received.
    /// </summary>
    private const int STATUS_ACHIEVED = 1;
    private const int STATUS_RECEIVED = 2;

    public UILabel MissionNameLabel;
    public UILabel RewardLabel;
    public GameObject ItemIcon;
    public GameObject GetButton;
    public GameObject ReceivedMark;
    public GameObject LockCover;

    public int CurrentLevel;
    public MissionDataModel Model;

    public event Action<GameObject> onGetButtonClicked;
    public event Action<GameObject> onMissionBaseClicked;

    void Awake()
    {
        // The card and its get button are registered separately, so each tap raises only its own
        // event.
        RegistUIButton(gameObject, "OnMissionBaseClicked");
        RegistUIButton(GetButton, "OnGetButtonClicked");
    }

    public void Init(MissionDataModel model)
    {
        Model = model;
        MissionNameLabel.text = model.missionMst.missionName;
        // Only the first reward is shown; with none, the reward label and icon keep their previous
        // content.
        if (model.rewardList != null && model.rewardList.Length > 0)
        {
            MissionRewardModel reward = model.rewardList[0];
            // A reward whose num is 3 shows its item name followed by " x3".
            RewardLabel.text = string.Format("{0} x{1}", reward.itemName, reward.num);
            ItemIconController icon = ItemIcon.GetComponent<ItemIconController>();
            icon.CategoryId = reward.rewardType;
            icon.ObjectId = reward.dataId;
            icon.CardImg = reward.img;
            icon.Init();
        }
        // Locked while the player's level is below the mission's, e.g. level 4 against 5.
        LockCover.SetActive(CurrentLevel < model.missionMst.missionLevel);
        // Depends on the lock cover being set first: an achieved mission that is still locked gets
        // no get button.
        GetButton.SetActive(model.condition.status == STATUS_ACHIEVED && !LockCover.activeSelf);
        ReceivedMark.SetActive(model.condition.status == STATUS_RECEIVED);
    }

    public void OnMissionBaseClicked()
    {
        if (onMissionBaseClicked != null) onMissionBaseClicked(gameObject);
    }

    public void OnGetButtonClicked()
    {
        if (onGetButtonClicked != null) onGetButtonClicked(gameObject);
    }
}
