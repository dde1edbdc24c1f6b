/*
 * Fills one competition ranking row: name, distance and combo labels, and a rank badge. The row is
 * highlighted when its uid matches the UserDataModel held in DataBase. The leader unit is drawn
 * through the UnitBaseController on unitBase.
 */
using UnityEngine;

/// <summary>
/// 競争クエストランキング一行目のコントローラー
/// </summary>
public class EventQuestRankingBaseController : UIControllerBase
{
    public UILabel userName;
    public UILabel distance;
    public UILabel combo;
    public GameObject bg;
    public UISprite rankIcon;
    public UILabel rankNum;
    public GameObject ownRankIcon;
    public GameObject unitBase;

    public CompetitionRankModel model
    {
        get;
        set;
    }

    public void Init()
    {
        UserDataModel userModel = DataBase.Instance.GetModel<UserDataModel>();

        userName.text = model.userData.name;
        distance.text = Daldatra.Localization.getText("text_15_1808") + model.distance.ToString() + "[-]m";
        combo.text = Daldatra.Localization.getText("text_15_1809") + model.combo.ToString() + Daldatra.Localization.getText("text_15_1810");

        if (userModel.uid == model.userData.uid)
        {
            bg.SetActive(true);
            ownRankIcon.SetActive(true);
        }

        // Ranks 1 to 3 get their own badges. Any other rank uses a generic badge plus a number
        // label, and a rank of 0 or below shows "-".
        switch (model.rank)
        {
            case 1:
                rankIcon.spriteName = "img_rank01";
                break;
            case 2:
                rankIcon.spriteName = "img_rank02";
                break;
            case 3:
                rankIcon.spriteName = "img_rank03";
                break;
            default:
                rankIcon.spriteName = "rank_4";
                //-1か、順位が無い場合は－表示
                if (model.rank > 0)
                {
                    rankNum.text = model.rank.ToString();
                }
                else
                {
                    rankNum.text = "-";
                }
                rankNum.transform.gameObject.SetActive(true);
                break;
        }

        // unitBase must carry a UnitBaseController. Its PartyModel is set before Init so that Init
        // draws the leader.
        UnitBaseController unitController = unitBase.GetComponent<UnitBaseController>();
        unitController.PartyModel = model.leaderUnit;
        unitController.Init();
    }
}
