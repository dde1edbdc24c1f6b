/*
 * Shows one ranking reward as an icon plus a name label. The amount appears as a quantity or as a
 * percentage, depending on item type.
 */
using UnityEngine;

/// <summary>
/// 競争クエストランキング報酬情報表示のコントローラー
/// </summary>
public class EventQuestRankingRewardInfoBaseController : UIControllerBase
{
    public GameObject itemIconContainer;
    public GameObject itemIcon;

    public UILabel rewardName;

    public EventQuestRankingRewardModel model
    {
        get;
        set;
    }

    public void Init()
    {
        rewardName.text = model.name + " x " + model.quantity;
        // Types 4, 5 and 7 show a percentage, such as "name x 10%"; other types show a quantity,
        // such as "name x 3". Both branches overwrite the first assignment.
        if (model.itemType == 4 || 
            model.itemType == 5 ||
            model.itemType == 7
        )
        {
            rewardName.text = model.name + " x " + model.percentage + "%";
        }
        else
        {
            rewardName.text = model.name + " x " + model.quantity;      
        }

        GameObject go = NGUITools.AddChild(itemIconContainer, itemIcon);
        ItemIconController controller = go.GetComponent<ItemIconController>();
        controller.CategoryId = model.itemType;
        controller.ObjectId = model.itemId;
        controller.CardImg = model.unitImg;
        controller.Init();
    }
}
