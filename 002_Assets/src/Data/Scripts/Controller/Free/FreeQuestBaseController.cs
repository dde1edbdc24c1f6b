/*
 * Drives one quest banner in a quest list. Update calls Init the first time it runs after each
 * enable, because OnDisable clears _init. After that, every frame it adds Time.deltaTime to
 * QuestData.floatTime and refreshes the count badge and the play-limit overlay from QuestData.
 * Init loads the background texture and fills the name, stamina and difficulty labels from the
 * first quest step. It also shows or hides the New sprite and rebuilds the reward icon. When a
 * last-day quest can no longer be played, updatePlayLimit asks the scene's
 * QuestSelectionPageController to create a sub-quest, at most once per component.
 */
using System;
using UnityEngine;
using Daldatra;
public class FreeQuestBaseController : MonoBehaviour
{
	public UILabel StoryNameLabel;
	public UILabel APLabel;
	public UILabel DiffcultLabel;
	public UISprite NewSprite;
	public GameObject Reward;
	public GameObject ItemIcon;
	public GameObject PlayLimit;
	public GameObject SpriteCount;
	public UILabel PlayLimitLabel;
	public UILabel CountLabel;
	public string StoryName;
	public int AP;
	public int Diffcult;
	public QuestDataModel QuestData;
	public UITexture SpriteWorld;
	/// <summary>
	/// _init is public, so setting it to false from outside makes the next Update run Init again.
	/// </summary>
	public bool _init;
	private bool IsNew;
	/// <summary>
	/// _doLast is set once CreateSubQuest has been called. Nothing shown resets it, so the call
	/// happens at most once per component instance.
	/// </summary>
	private Boolean _doLast = false;
	
	private void Update ()
	{
		if (!_init) {
			Init ();
		}
		// floatTime grows only while this component is enabled and updating.
		QuestData.floatTime += Time.deltaTime;
		updateCountLabel ();
		updatePlayLimit ();
	}
	
	private void OnDisable ()
	{
		_init = false;
	}

	public void Init ()
	{
		_init = true;
		
		BattleSelectedModel selectedModel = BattleSelectedModel.Get ();
		// The background file is bgName plus ".jpg", looked up under "bg/quest". If no model comes
		// back, SpriteWorld keeps whatever texture it already had.
		string fileName = QuestData.bgName + ".jpg";
		
		TextureModel texModel = TextureListModel.GetTextureModel ("bg/quest", fileName, true);
		if (texModel != null) {
			SpriteWorld.mainTexture = texModel.Texture;
		}
		
		if (QuestData != null) {
			StoryName = QuestData.questName;
			// Stamina and difficulty come from steps[0] only, so steps needs at least one element.
			AP = QuestData.steps [0].useStamina;
			Diffcult = QuestData.steps [0].difficulty;
			IsNew = (QuestData.eQuestState == EquestState.New);
		}
		if (IsNew) {
			NewSprite.enabled = true;
		} else {
			NewSprite.enabled = false;
		}
		
		StoryNameLabel.text = StoryName;
		// Adding the int to string.Empty turns the number into label text.
		APLabel.text = string.Empty + AP;
		DiffcultLabel.text = string.Empty + Diffcult;

		// Old reward icons are cleared before the no-reward return, so a quest without a reward
		// never shows an icon left over from an earlier Init.
		GameObjectUtility.ClearChildren(Reward);
		
		// A reward counts as absent when either its item type or its item id is 0.
		if ((QuestData.clearCompReward.itemType == 0) || (QuestData.clearCompReward.itemId == 0)) {
			return;
		}
		
		GameObject object_Icon = GameObjectUtility.AddChild (Reward, ItemIcon);
		ItemIconController object_IconCtrl = object_Icon.GetComponent<ItemIconController> ();
		
		
		if ((QuestData.clearCompReward.itemType == 0) || (QuestData.clearCompReward.itemId == 0)) {
			object_IconCtrl.CategoryId = 99;
		}
		else {
			object_IconCtrl.CategoryId = QuestData.clearCompReward.itemType;
			object_IconCtrl.ObjectId = QuestData.clearCompReward.itemId;
			object_IconCtrl.CardImg = QuestData.clearCompReward.unitImg;
		}
		// isGet is set to 1 only when AreAllItemsObtained returns true for every step.
		object_IconCtrl.isGet = AreAllItemsObtained (QuestData) ? 1 : 0;
		object_IconCtrl.Init ();
	}

	/// <summary>
	/// Compares only the array lengths of each step. For example, a step with 3 obtainable items
	/// and 2 obtained items returns false. A quest with no steps returns true.
	/// </summary>
	private bool AreAllItemsObtained(QuestDataModel model)
	{
		foreach (QuestStepDataModel step in model.steps)
		{
			if (step.obtainableItem.Length != step.obtainedItem.Length)
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// The branches are tested in order and the first match wins. Because the playLimit &gt; 0
	/// branch comes first, a PlayDuration quest with playLimit 3 and canPlay false hides the
	/// overlay and never reaches the start-time branch.
	/// </summary>
	private void updatePlayLimit ()
	{
		if (SpriteCount == null) {
			return;
		}
		
		if (QuestData.eQuestLimitType == EquestLimitType.None) {
			// SetActive is called only when the active state would change.
			if (PlayLimit.activeSelf)
				PlayLimit.SetActive(false);
			return;
		} else if (QuestData.isLastDay && !QuestData.canPlay) {
			// 最終日
			if (!PlayLimit.activeSelf)
				PlayLimit.SetActive(true);
			PlayLimitLabel.text = Localization.getText("text_15_1811");
			
			if(!_doLast){
				// The page controller is found by object name. The _doLast flag keeps this call
				// from repeating every frame.
				GameObject.Find ("QuestSelectionPageController").GetComponent<QuestSelectionPageController>().CreateSubQuest();
				_doLast = true;
			}
			
			return;
		} else if (QuestData.eQuestLimitType == EquestLimitType.PlayTimes && !(QuestData.canPlay)) {
			// プレイ回数上限
			if (!PlayLimit.activeSelf)
				PlayLimit.SetActive(true);
			PlayLimitLabel.text = Localization.getText("text_15_1812")
								  + System.Environment.NewLine
								  + Localization.getText("text_15_1813");
			return;
		} else if (QuestData.playLimit > 0) {
			if (PlayLimit.activeSelf)
				PlayLimit.SetActive(false);
			return;
		} else if (QuestData.eQuestLimitType == EquestLimitType.PlayDuration && !(QuestData.canPlay)) {
			// プレイ開始日時上限
			if (!PlayLimit.activeSelf)
				PlayLimit.SetActive(true);
			// "[ffd11b]" is an NGUI color tag. It is placed before the remaining start time,
			// followed by the localized text.
			PlayLimitLabel.text = "[ffd11b]" + QuestData.remainingStartTime + Localization.getText("text_15_1814");
			return;
		}
		
		// それ以外
		if (PlayLimit.activeSelf)
			PlayLimit.SetActive(false);
	}
	
	/// <summary>
	/// Hides the badge when the quest has no limit type. A PlayTimes quest shows playLimit minus
	/// todayPlayTime, for example 5 − 2 = 3. Any other limit type shows remainingEndTime followed
	/// by "[-]", which closes an NGUI color tag.
	/// </summary>
	private void updateCountLabel ()
	{
		if (SpriteCount == null) {
			return;
		}
		
		if (QuestData.eQuestLimitType == EquestLimitType.None) {
			if (SpriteCount.activeSelf)
				SpriteCount.SetActive(false);
			return;
		}
		
		if (!SpriteCount.activeSelf)
			SpriteCount.SetActive(true);
		
		if (QuestData.eQuestLimitType == EquestLimitType.PlayTimes) {
			// プレイ回数上限
			CountLabel.text = Localization.getText("text_15_1815")
							  + (QuestData.playLimit - QuestData.todayPlayTime).ToString ()
							  + Localization.getText("text_15_1816");
			return;
		}
		
		// 残り時間
		CountLabel.text = Localization.getText("text_15_1817") + QuestData.remainingEndTime + "[-]";
	}

	/// <summary>
	/// Forwards drag events on this banner to the page controller. The controller is looked up by
	/// name on each event, and nothing happens if it is absent.
	/// </summary>
	private void OnDrag (Vector2 delta)
	{
		GameObject obj = GameObject.Find ("QuestSelectionPageController");
		if (obj != null) {
			QuestSelectionPageController qs = obj.GetComponent<QuestSelectionPageController> ();
			if (qs != null) {
				qs.NotifyDragging ();
			}
		}
	}
}
