/*
 * Fills one row of a daily quest's difficulty list: level title, stamina cost, enemy level, NEW or
 * clear badge, and rank icon. It also adds one icon per obtainable reward, marked as got when the
 * same drop appears among the obtained items. Init must run after model is assigned. Init adds
 * children to ItemGrid and then asks the grid to reposition them.
 */
using UnityEngine;
using Daldatra;
using System.Collections.Generic;

/// <summary>
/// デイリークエスト一覧の目標様情報の出力を行います。
/// </summary>
public class DailyQuestDetailBannerInfoBaseController : UIControllerBase
{
    public string questTitleName
    {
        get;
        set;
    }
    
    public UILabel titleAndLevelLabel;
    public UILabel useStaminaLabel;
    public UILabel enemyLevelLabel;

    public GameObject ItemGrid;
    public GameObject ItemIconBase;
    public UISprite FrameBG;
    public GameObject NewIcon;
    public GameObject ClearIcon;

    public DayQuestDifficultyModel model
    {
        get;
        set;
    }

    public UISprite RankIcon;

    public void Init()
    {
        titleAndLevelLabel.text = string.Format(Localization.getText("text_quest_level"), model.dayQuestDifficulty);
        useStaminaLabel.text = model.useStamina.ToString();
        enemyLevelLabel.text = model.enemyLevel.ToString();

        // NEW or Clear マーク
        switch (model.status)
        {
            // Status 1 shows NEW and 3 shows cleared. Status 2 or any other value leaves both
            // badges as the prefab has them.
            case 1:
                NewIcon.SetActive(true);
                break;
            case 2:
                break;
            case 3:
                ClearIcon.SetActive(true);
                break;
        }

        // ランクアイコン
        Dictionary<string, int> table = new Dictionary<string, int>(5)
		{
			{ "s", 0}, 
			{ "a", 1}, 
			{ "b", 2}, 
			{ "c", 3}, 
			{ "d", 4}
		};

        int value;
        // Rank letters map to table indexes and then to sprites. The lookup is case-sensitive, so
        // "a" gives icon_a, while "A", null or empty fall back to icon_none.
        if (!string.IsNullOrEmpty(model.rank) && table.TryGetValue(model.rank, out value))
        {
            switch (value)
            {
                case 0:
                    RankIcon.spriteName = "icon_s";
                    break;
                case 1:
                    RankIcon.spriteName = "icon_a";
                    break;
                case 2:
                    RankIcon.spriteName = "icon_b";
                    break;
                case 3:
                    RankIcon.spriteName = "icon_c";
                    break;
                case 4:
                    RankIcon.spriteName = "icon_d";
                    break;
                default:
                    RankIcon.spriteName = "icon_none";
                    break;
            }
        }
        else
        {
            RankIcon.spriteName = "icon_none";
        }

        // 報酬   
        GameObject childObject;
        ItemIconController iconController;
        foreach( var contentModel in model.obtainableItem ) {
            childObject = NGUITools.AddChild(ItemGrid, ItemIconBase);
            iconController = childObject.GetComponent<ItemIconController>();
            
            iconController.CategoryId = contentModel.itemType;
            iconController.ObjectId   = contentModel.itemId;
            iconController.CardImg    = contentModel.unitImg;
            
            // A reward counts as got when any obtained item shares its dropItemMstId; otherwise
            // isGet is not set here.
            foreach( var obtainedModel in model.obtainedItem ) {
                if( contentModel.dropItemMstId == obtainedModel.dropItemMstId ) {
                    iconController.isGet = 1;
                    break;
                }
            }
            iconController.Init();
        }

        // Children added during Init need the grid to lay them out again.
        ItemGrid.GetComponent<UIGrid>().repositionNow = true;

    }

}
