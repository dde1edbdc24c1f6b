/*
 * Fills one PvP achievement row from a PvpAchievementDataModel. It shows the target value, a
 * completion mark, a resized reward icon and the quantity texts.
 */
using UnityEngine;

public class PvpAchieveListBaseController : PvpAchieveBaseController
{
	public PvpAchievementDataModel AchieveList;
	
	void Awake()
	{
	}
	
	void OnEnable()
	{
		SetAtlasTexture(false);
	}
	
	public override void Init()
	{	
		_init = true;
		if(AchieveList != null) {
			RankDash.text = AchieveList.achievementTarget + string.Empty;
			
			// RewardComplete is only switched on here, never off.
			if (AchieveList.completed == true) {
				RewardComplete.SetActive(true);
			}
			
			var child = NGUITools.AddChild(Item, ItemIconBase);
			
			ItemIconController controller = child.GetComponent<ItemIconController>();
			controller.CategoryId = AchieveList.achievementReward.dataType;
			controller.ObjectId = AchieveList.achievementReward.dataId;
			controller.CardImg = AchieveList.achievementReward.name;
			controller.ItemTexture.height = 78;
			controller.ItemTexture.width = 80;
			controller.ItemSprite.height = 78;
			controller.ItemSprite.width = 80;
			controller.Init();
			// With a quantity of 3, ItemCount reads "x3" and RankText reads the reward name
			// followed by " x 3".
			ItemCount.text = "x" + AchieveList.achievementReward.quantity + string.Empty;
			RankText.text = AchieveList.achievementReward.name + " x " + AchieveList.achievementReward.quantity;
		}
	}
}
