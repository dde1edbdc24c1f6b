/*
 * Labels a ranking reward's distance band each time the object is enabled, and lets the list mark
 * this button as selected.
 */
using UnityEngine;

/// <summary>
/// ランキング報酬情報の距離要素のコントローラー
/// </summary>
public class EventQuestRewardDistanceBaseController : UIControllerBase
{
    public UISprite btn;
    public UILabel distanceLabel;

    public EventQuestRankingRewardListModel model
    {
        get;
        set;
    }

    void OnEnable()
    {
        // Zero means no bound: 100 and 500 give "100m ~ 500m", 100 and 0 give "100m ~", and 0 and
        // 500 give "~ 500m". Both zero give an empty label. model must be set before the object is
        // enabled.
        if (model.lowerDistance != 0 && model.upperDistance != 0)
        {
            distanceLabel.text = model.lowerDistance + "m ~ " + model.upperDistance + "m";
        }
        else if (model.lowerDistance != 0)
        {
            distanceLabel.text = model.lowerDistance + "m ~";
        }
        else if (model.upperDistance != 0)
        {
            distanceLabel.text = "~ " + model.upperDistance + "m";
        }
        else
        {
            distanceLabel.text = string.Empty;
        }
    }

    public void isFirstBtn()
    {
        btn.spriteName = "btn_on";
    }
}
