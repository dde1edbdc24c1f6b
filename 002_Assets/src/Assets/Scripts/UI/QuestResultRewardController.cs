/*
 * Shows the item reward earned for a quest on the result screen. Start builds the title and
 * message text from the reward kind and item type, places one item icon for the reward, and
 * enables clicks at once. IsSkip shows this step only for quest ids 90003, 90004 and 90005. For
 * those it also clears the result page's quick-skip flag, and it still skips when the reward data
 * is absent or zero. Both the OK button and OnClick lead to GoNext.
 */
using System;
using UnityEngine;

/// <summary>
/// クエスト完了リザルト画面での報酬演出を制御する.
/// </summary>
public class QuestResultRewardController : QuestResultStepController
{
    /// <summary>
    /// アイテムアイコンを配置するルート.
    /// </summary>
    public GameObject itemIconRoot;
    /// <summary>
    /// アイテムアイコンのプレハブ.
    /// </summary>
    public GameObject itemIconPrefab;
    /// <summary>
    /// OKボタン.
    /// </summary>
    public GameObject OKButton;
    /// <summary>
    /// タイトルテキスト.
    /// </summary>
    public UILabel titleLabel;
    /// <summary>
    /// 報酬メッセージテキスト.
    /// </summary>
    public UILabel messageLabel;

    void Awake()
    {
        RegistUIButton(OKButton, "OnClick", UIButtonMessage.Trigger.OnClick);
    }

    void Start()
    {
        BattleEffectModel effectModel = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();
        BattleDataModel battleData = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();

        string messageFormat;
        // rewardKind 1 selects the clear-item texts. Any other value, including 0, uses the
        // complete-item texts. IsSkip already skips kind 0.
        if (effectModel.rewardKind == 1) // クリアアイテム
        {
            titleLabel.text = Daldatra.Localization.getText("text_quest_clear_item");
            messageFormat = Daldatra.Localization.getText("msg_quest_clear_item");
        }
        else // コンプアイテム
        {
            titleLabel.text = Daldatra.Localization.getText("text_complete_item");
            messageFormat = Daldatra.Localization.getText("msg_complete_item");
        }

        string itemName;
        switch(effectModel.clearCompReward.itemType)
        {
            // For item types 3 through 7 the name is formatted with text_item_count, taking the
            // reward name and its itemId as arguments. Other types show the plain name.
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
                itemName = string.Format(Daldatra.Localization.getText("text_item_count"), effectModel.clearCompReward.name, effectModel.clearCompReward.itemId);
                break;
            default:
                itemName = effectModel.clearCompReward.name;
                break;
        }

        // The format receives a newline as {0}, the quest name as {1} and the item name as {2}.
        messageLabel.text = string.Format(messageFormat, System.Environment.NewLine, battleData.questName, itemName);

        // Any earlier icon is removed first, so the root always holds exactly one reward icon.
        GameObjectUtility.ClearChildren(itemIconRoot.gameObject);
        GameObject iconObj = GameObjectUtility.AddChild(itemIconRoot.gameObject, itemIconPrefab);
        ItemIconController iconController = iconObj.GetComponent<ItemIconController>();
        iconController.CategoryId = effectModel.clearCompReward.itemType;
        iconController.ObjectId = effectModel.clearCompReward.itemId;
        iconController.CardImg = effectModel.clearCompReward.unitImg;
        iconController.Init();

        // クリック可能にする
        resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT);
    }

    /// <summary>
    /// このリザルトをスキップするか.
    /// </summary>
    /// <returns>スキップする場合はtrue.</returns>
    public override bool IsSkip()
    {
        // チュートリアル用限定転送石を考慮しないといけないクエストだけは、クイックスキップを外す
        BattleSelectedModel battleData = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
        // Only these three quest ids reach the reward checks. Every other quest skips this step
        // immediately.
        if(battleData.questId == 90003 || battleData.questId == 90004 || battleData.questId == 90005)
        {
            // Clears the quick-skip flag, so a quick skip chosen on an earlier step does not carry
            // past this point for these quests.
            resultPageController.SendMessage("SetQuickSkipState", false, SendMessageOptions.DontRequireReceiver );
        }
        else
        {
            return true;
        }

        BattleEffectModel result = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();

        // The step is shown only when the reward exists and rewardKind, itemType and itemId are
        // all non-zero.
        if(result.clearCompReward == null)
        {
            return true;
        }

        // 報酬が受け取れなかった場合は次のページに進む.
        if (result.rewardKind == 0)
        {
            return true;
        }
        if (result.clearCompReward.itemType == 0)
        {
            return true;
        }
        if (result.clearCompReward.itemId == 0)
        {
            return true;
        }
        return false;
    }

    public override void OnClick()
    {
        // 次へ進む
        GoNext();
    }
}
