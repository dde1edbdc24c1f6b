/*
 * Renders one quest entry of a selection list from a QuestDataModel: background, name, new badge,
 * progress pips, story or character art and a clear-reward icon. Update calls Init once after each
 * enable, because OnDisable clears _init, and then on every frame it advances QuestData.floatTime
 * and refreshes the remaining-count label and the play-limit overlay. Drags are passed on to the
 * QuestSelectionPageController, which is found by object name. QuestData is expected to be set
 * before the object first updates.
 */
using System;
using Daldatra;
using UnityEngine;

public class MainStoryBaseController:MonoBehaviour
{
	public UILabel StoryNameLabel;
	public UISprite NewSprite;
	public UISprite[] ProgressSprite;
	public UISprite MainStorySprite;
	public UITexture CharaTexture;
	public UnityEngine.GameObject Reward;
	public UnityEngine.GameObject ItemIcon;

    public string StoryName;
	public string FinishedSpriteName;
	public string UnFinishedSpriteName;
	public int SubQuestSize;
	public int FinishedSubQuest;
	public bool IsNew;
	public UITexture SpriteWorld;
    /// <summary>
    /// Stays false until Init runs, so re-enabling the row rebuilds it from the current QuestData.
    /// </summary>
    public bool _init = false;

	public QuestDataModel QuestData;
	public UnityEngine.GameObject PlayLimit;
	public UnityEngine.GameObject SpriteCount;
	public UILabel PlayLimitLabel;
	public UILabel CountLabel;

	void Update()
	{
        if (!_init) Init();

		QuestData.floatTime += Time.deltaTime;
		updateCountLabel ();

		updatePlayLimit ();
	}

	void OnDisable()
	{
        _init = false;
	}

    /// <summary>
    /// Limits the CreateSubQuest call to once per instance. Nothing in this class resets it.
    /// </summary>
    private bool _doLast = false;

	public void Init(){
        _init = true;

		BattleSelectedModel bsm = BattleSelectedModel.Get();
		string fileName = QuestData.bgName + ".jpg";

		TextureModel bgTex = null;
		bgTex = TextureListModel.GetTextureModel (string.Format("bg/quest"), fileName);
		if (bgTex != null)
			SpriteWorld.mainTexture = bgTex.Texture;

		if (QuestData != null) {
			StoryName = QuestData.questName;
			SubQuestSize = QuestData.totalStep;
			FinishedSubQuest = QuestData.ongoingStep;
			IsNew = QuestData.eQuestState == EquestState.New;
		}

		if(IsNew)
		{
			NewSprite.enabled = true;
		}else{
			NewSprite.enabled = false;
		}

		StoryNameLabel.text = StoryName;

		// Pips past SubQuestSize are hidden. For example, with 5 sprites, SubQuestSize 3 and
		// FinishedSubQuest 1, pip 0 is finished, pips 1 and 2 are unfinished, and pips 3 and 4 are
		// hidden.
		for(int i = 0; i< ProgressSprite.Length ; i++)
		{
			if(i<SubQuestSize)
			{
                ProgressSprite[i].enabled = true;
				if(i<FinishedSubQuest)
				{
					ProgressSprite[i].spriteName = FinishedSpriteName;
				}else{
					ProgressSprite[i].spriteName = UnFinishedSpriteName;
				}
			}else{
                ProgressSprite[i].enabled = false;
			}
        }

		if(QuestData.eQuestType == EquestType.MainStory || QuestData.eQuestType == EquestType.FreeEventQuest)
		{
			MainStorySprite.gameObject.SetActive(true);
			CharaTexture.gameObject.SetActive(false);
			if(QuestData.eQuestType == EquestType.MainStory)
				GetComponent<UISprite> ().spriteName = "mainstory_bg";
		}else{
			MainStorySprite.gameObject.SetActive(false);
			TextureModel charTexture = TextureListModel.GetTextureModel (string.Format("unit/quest"), QuestData.unitImg + ".png");
			if (charTexture != null)
				CharaTexture.mainTexture = charTexture.Texture;
			CharaTexture.gameObject.SetActive(true);
			GetComponent<UISprite> ().spriteName = "unitstory_bg";
		}

		// Clears the old icon first so that repeated Init calls leave only one reward icon under
		// Reward.
		GameObjectUtility.ClearChildren(Reward);

		GameObject item = GameObjectUtility.AddChild(Reward, ItemIcon);
		ItemIconController itemIcon = item.GetComponent<ItemIconController>();

		if (QuestData.eQuestType == EquestType.UnitQuest) {
			// 如果是unit quest, 就顯示unit招示券的icon
			itemIcon.CategoryId = 90;
		} else if (QuestData.clearCompReward.itemType == 0 || QuestData.clearCompReward.itemId == 0) {
			// If either the type or the id is zero, category 99 is used instead of the reward's
			// own data.
			itemIcon.CategoryId = 99;
		} else {
			itemIcon.CategoryId = QuestData.clearCompReward.itemType;
			itemIcon.ObjectId = QuestData.clearCompReward.itemId;
			itemIcon.CardImg = QuestData.clearCompReward.unitImg;
		}

		// Marked as got only when every step is done, for example ongoingStep 3 of totalStep 3.
		itemIcon.isGet = QuestData.ongoingStep == QuestData.totalStep ? 1 : 0;

		itemIcon.Init();
	}

	/// <summary>
	/// Checks the branches in a fixed order and the first match wins: no limit, then last-day
	/// lockout, then play-count lockout, then a positive playLimit, then duration lockout. Any
	/// other case hides the overlay.
	/// </summary>
	private void updatePlayLimit(){
		if(SpriteCount==null)
		{
			return;
		}
		if (QuestData.eQuestLimitType == EquestLimitType.None) {
			if (PlayLimit.activeSelf)
				PlayLimit.SetActive(false);
			return;
		} else if (QuestData.isLastDay && !QuestData.canPlay) {
				if (!PlayLimit.activeSelf)
					PlayLimit.SetActive(true);
			PlayLimitLabel.text = Localization.getText("text_15_1818");
            if (_doLast == false)
            {
                GameObject.Find("QuestSelectionPageController").GetComponent<QuestSelectionPageController>().CreateSubQuest();
                _doLast = true;
            }
			return;
		} else
		if (QuestData.eQuestLimitType == EquestLimitType.PlayTimes && !QuestData.canPlay) {
				if (!PlayLimit.activeSelf)
					PlayLimit.SetActive (true);
			PlayLimitLabel.text = Localization.getText ("text_15_1819")+System.Environment.NewLine+Localization.getText ("text_15_1820");
				return;
		} else
			if (QuestData.playLimit > 0) {
				if (PlayLimit.activeSelf)
					PlayLimit.SetActive(false);
				return;
		} else
		if (QuestData.eQuestLimitType == EquestLimitType.PlayDuration && !QuestData.canPlay) {
			if (!PlayLimit.activeSelf)
				PlayLimit.SetActive (true);
			// The bracketed hex is an NGUI colour tag that tints the remaining start time.
			PlayLimitLabel.text = "[ffd11b]" +QuestData.remainingStartTime+Localization.getText("text_15_1821");
			return;
		}
		if (PlayLimit.activeSelf)
			PlayLimit.SetActive(false);

	}
	/// <summary>
	/// PlayTimes quests show playLimit minus todayPlayTime, so 5 and 2 show 3. Every other limited
	/// type shows remainingEndTime, with "[-]" closing the NGUI colour tag.
	/// </summary>
	private void updateCountLabel(){
		if(SpriteCount==null)
		{
			return;
		}
		if (QuestData.eQuestLimitType == EquestLimitType.None) {
			if (SpriteCount.activeSelf)
				SpriteCount.SetActive (false);
			return;
		} 
		if (!SpriteCount.activeSelf)
			SpriteCount.SetActive(true);
		if (QuestData.eQuestLimitType == EquestLimitType.PlayTimes) {
			CountLabel.text = Localization.getText("text_15_1822")+(QuestData.playLimit - QuestData.todayPlayTime) +Localization.getText("text_15_1823"); 
		} else {
			CountLabel.text = Localization.getText("text_15_1824")+QuestData.remainingEndTime +"[-]";
		}
	}

    /// <summary>
    /// Forwards the drag so that the page controller knows a drag is in progress. Nothing happens
    /// if the controller object or its component is absent.
    /// </summary>
    private void OnDrag(Vector2 delta)
    {
        var quest = GameObject.Find("QuestSelectionPageController");
        if (quest != null)
        {
            var ctrl = quest.GetComponent<QuestSelectionPageController>();
            if (ctrl != null)
            {
                ctrl.NotifyDragging();
            }
        }
    }
}
