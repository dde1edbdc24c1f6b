/*
 * Fills one quest-step list entry from a QuestStepDataModel. Update calls Init once after each
 * enable, because OnDisable clears _init. Init turns the step status and rank string into flags
 * and the Ranking enum, and pairs each obtainable reward with whether its dropItemMstId appears
 * among the obtained rewards. It then sets the badge sprites and labels and rebuilds the item
 * icons under GetItems.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UI;

public class SubQuestBaseController : UIControllerBase
{
	public enum Ranking
	{
		S,
		A,
		B,
		C,
		D,
	}
 public UILabel StoryNameLabel;
 public UILabel APLabel;
 public UILabel DiffcultLabel;
public UISprite BossInfoUseBadConditionIcon;
public UISprite BossInfoAttributeIcon;

public UISprite BGSprite;
public UISprite ClearSprite;
public UISprite NewSprite;

public string StoryName;
public int AP;
public int Diffcult;
public bool Finished;
public bool IsNew;
public Ranking Rank;

public string RankSSpriteName;
public string RankASpriteName;
public string RankBSpriteName;
public string RankCSpriteName;
public string RankDSpriteName;
public EquestType eQuestType;



public UIGrid GetItems;
public GameObject ItemIcon;
public bool _init = false;

public QuestStepDataModel StepData;

private class ItemIconData
{
	public RewardDataModel ItemData;
	public bool IsAchieved;

	public ItemIconData(RewardDataModel itemData,bool isAchieved = true)
	{
		ItemData = itemData;
		IsAchieved = isAchieved;
	}
}
private List<ItemIconData> _itemIcons = new List<ItemIconData>();

/// <summary>
/// Init runs on the first frame in which _init is false, so it uses whatever fields were set before
/// that frame.
/// </summary>
void Update()
{
    if (!_init)
    {
        Init();
    }
}

void OnDisable () {
        _init = false;
	}

public void Init(){
	_init = true;
	if (StepData != null) {
		// Status values other than 1, 2 or 3 leave IsNew and Finished at their previous values.
		switch (StepData.stepStatus) {
			case 1://new
			IsNew = true;
			Finished = false;
			break;
			case 2://unlock
			IsNew = false;
			Finished = false;
			break;
			case 3://clear
			IsNew = false;
			Finished = true;
			break; }
			if (StepData.stepRank.Equals ("A") || StepData.stepRank.Equals ("a")) {
				Rank = Ranking.A;
			}else if (StepData.stepRank.Equals ("B") || StepData.stepRank.Equals ("b")) {
				Rank = Ranking.B;
			}else if (StepData.stepRank.Equals ("C") || StepData.stepRank.Equals ("c")) {
				Rank = Ranking.C;
			} else if (StepData.stepRank.Equals ("D") || StepData.stepRank.Equals ("d")) {
				Rank = Ranking.D;
			} else{
				Rank = Ranking.S;
				
			}

			AP = StepData.useStamina;
			Diffcult = StepData.difficulty;

			// Clearing first keeps repeated Init calls from appending duplicate entries.
			_itemIcons.Clear();
			foreach(RewardDataModel m in StepData.obtainableItem){
				bool isAchieved = false;
				// This is a linear match by dropItemMstId; for example, obtainable ids 5 and 7
				// with obtained id 7 give flags false and true.
				foreach(RewardDataModel achievedM in StepData.obtainedItem) {
					if(m.dropItemMstId == achievedM.dropItemMstId) {
						isAchieved = true;
						break;
					}
				}
				_itemIcons.Add(new ItemIconData(m, isAchieved));
			}
		}


        // When StepData is null, the flags and values come from the public fields as they already
        // stand.
        if (Finished)
        {
            ClearSprite.enabled = true;
            NewSprite.enabled = false;
        }
        else
        {
            ClearSprite.enabled = false;

            if (IsNew)
            {
                NewSprite.enabled = true;
            }
            else
            {
                NewSprite.enabled = false;
            }
        }

        BGSprite.spriteName = "quest_lv_deta_bg";
		if (StepData != null) {
			BossInfoUseBadConditionIcon.spriteName = StepData.bossInfo.useBadConditionIconLabel;
			BossInfoAttributeIcon.spriteName = StepData.bossInfo.attributeIconLabel;
		}
        StoryNameLabel.text = StoryName;
        APLabel.text = AP.ToString();
        DiffcultLabel.text = Diffcult.ToString();

		// Old icons are removed before one ItemIcon instance is added per entry, and Reposition
		// lays out the grid afterwards.
		GameObjectUtility.ClearChildren (GetItems.gameObject);

		foreach (ItemIconData itemIconData in _itemIcons)
		{
			GameObject icon = GameObjectUtility.AddChild(GetItems.gameObject, ItemIcon);

			ItemIconController itemIconController = icon.GetComponent<ItemIconController>();
			// The obtained mark is set only for free quests, so other quest types never set isGet
			// here.
			if (eQuestType == EquestType.FreeQuest && itemIconData.IsAchieved)
			{
				itemIconController.isGet = 1;
			}

			itemIconController.CategoryId = itemIconData.ItemData.itemType;
			itemIconController.ObjectId = itemIconData.ItemData.itemId;
			itemIconController.CardImg = itemIconData.ItemData.unitImg;

			// Init is called only after CategoryId, ObjectId and CardImg are assigned.
			itemIconController.Init();
		}

		GetItems.Reposition();
	}
}
