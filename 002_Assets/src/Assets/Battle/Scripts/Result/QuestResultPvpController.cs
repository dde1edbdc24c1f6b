/*
 * Runs the PvP step of the quest result screen. Once OnFinishOpenAnimation is called, it counts
 * the score up from the pre-battle point through timed result, rank-bonus and elimination-bonus
 * stages, animates each party unit's HP, and on a win plays unit voices one after another in
 * shuffled order. Clicks either force the count to finish, open the achievement popups, or advance
 * to the next step. The _isPlayingAnimation flag guards every timed stage, so a forced finish
 * turns any still-pending callbacks into no-ops. Achievements are then shown one per button press
 * until all have been seen.
 */
using UnityEngine;
using Daldatra;
using System.Collections;
using System.Collections.Generic;


public class QuestResultPvpController : QuestResultStepController
{
	public UITweener panelTween;
	public UILabel resultBonusLabel;
	public UILabel eliminateBonusLabel;
	public UILabel rankBonusLabel;
	public UILabel totalScoreLabel;
	public UISprite resultSprite;
	public Animation shakePanelAnimation;
	public GameObject QuickSkip;
	public GameObject AchievementPanel;
	public GameObject AchievementButton;
	public UISprite AchievementSprite;
	public UILabel AchievementReward;
	public UILabel AchievementMessage;

	public UIGrid unitGrid;
	public GameObject unitPrefab;
	public GameObject animPanel;

	public float incrementDuration = 0.25f;
	/// <summary>
	/// Starts at -1 so the first increment in StartNextUnitWinVoiceCoroutine selects position 0 of
	/// the shuffled list.
	/// </summary>
	int _currentVoicePlayingIndex = -1;

	BattleEffectModel _effectModel;
	long _totalScore;
	bool _isPlayingAnimation;
	CompAchievementEffectModel[] _achievementModel;
	bool _isShowingAchievement;
	/// <summary>
	/// showAchievement post-increments this, so once the first popup is open it is at least 1,
	/// which stops OnClick from reopening the first achievement.
	/// </summary>
	int _achievementIndex;
	List<QuestResultPvpUnitController> _unitControllers = new List<QuestResultPvpUnitController>();
	List<int> _randomVoiceList = new List<int>();
	/// <summary>
	/// Set once a voice starts playing; Update polls it to chain the next voice after the current
	/// one ends.
	/// </summary>
	bool _mustCheckIfVoiceIsPlaying;

	void Awake()
	{
		if (QuickSkip != null)
        {
			RegistUIButton(QuickSkip, "OnQuickSkipClicked");
		}
		QuickSkip.SetActive(false);
		if (AchievementButton != null)
        {
			RegistUIButton(AchievementButton, "OnAchievementButtonClicked");
		}
	}

    public void OnQuickSkipClicked()
    {
        Singleton<SoundManager>.Instance.StopSE();
        // DontRequireReceiver means no error is raised if nothing handles the message; IsSkip
        // later reads GetQuickSkipState from the same controller.
        resultPageController.SendMessage("SetQuickSkipState", true, SendMessageOptions.DontRequireReceiver);
        GoNext();
    }

	private void Start()
	{
        _effectModel = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();

		resultBonusLabel.text = string.Empty;
		rankBonusLabel.text = string.Empty;
		eliminateBonusLabel.text = string.Empty;
		totalScoreLabel.text = _effectModel.userBeforePoint.ToString();

		// The running total starts at the pre-battle point, and the result and rank bonus stages
		// add to it.
		_totalScore = _effectModel.userBeforePoint;

		_isPlayingAnimation = true;

		if(_effectModel.win)
			resultSprite.spriteName = "Pvp_result_win";
		else
		    resultSprite.spriteName = "Pvp_result_lose";

	    _achievementModel = _effectModel.compAchievementEffect;
	    if (_achievementModel != null && _achievementModel.Length > 0)
	    {
		    _isShowingAchievement = true;
		    _achievementIndex = 0;
	    }

	    var bc = GameObject.FindObjectOfType<BattleMainPage>().battleContext;
	    var battleDataModel = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();
	    if (bc != null && battleDataModel != null )
	    {
			_unitControllers = new List<QuestResultPvpUnitController>();
		    for(int i=0;i<battleDataModel.partyUnit.Length;i++)
		    {
			    var unit = battleDataModel.partyUnit[i];
				var battleUnit = bc.playerParameters[BattleDataModel.GetClientUnitIndex(i)];
			    // Empty slots (unitMstId 0) get no controller, so indices in _unitControllers need
			    // not match party slot indices.
			    if (unit.unitMstId != 0)
			    {
				    var go = GameObjectUtility.AddChild(unitGrid.gameObject, unitPrefab);
					var controller = go.GetComponent<QuestResultPvpUnitController>();
					controller.Init(unit, battleUnit);
					_unitControllers.Add(controller);
			    }
		    }
		    unitGrid.Reposition();
			// The voice order is built only here, so without a battle context or model the list
			// stays empty and the voice coroutine plays nothing.
			initRandomVoiceList();
	    }
	}
	void Update()
	{
		if (_mustCheckIfVoiceIsPlaying)
        {
			// Polled every frame; when the current voice has ended, it is stopped and the next one
			// is scheduled through the coroutine's one-second delay.
			if (!_unitControllers[_randomVoiceList[_currentVoicePlayingIndex]].VoiceIsPlaying())
            {
				_mustCheckIfVoiceIsPlaying = false;
				_unitControllers[_randomVoiceList[_currentVoicePlayingIndex]].StopWinVoice();
                StartCoroutine("StartNextUnitWinVoiceCoroutine");
			}
		}
	}


	public override bool IsSkip()
	{
		if (resultPageController.GetQuickSkipState())
			return true;
		
		var battleSelect = BattleSelectedModel.Get();
		return (battleSelect.battleType != BattleType.Pvp);
	}

	public override void OnClick()
	{
        //interrupt any win voice when the results process is about to advance
        StopCoroutine("StartNextUnitWinVoiceCoroutine");
        _mustCheckIfVoiceIsPlaying = false;
		StopAllWinVoice();

        // While counting, the first click forces the finish, which also opens the first
        // achievement. If achievements exist but none is shown yet, the first one opens. With no
        // achievements, input is cut and the step advances. While a popup is open, clicks fall
        // through, and only the achievement button moves on.
        if (_isPlayingAnimation)
	    {
		    ForceFinishAnimation();
	    }
	    else if (_isShowingAchievement && _achievementIndex == 0)
	    {
		    showAchievement();
	    }
	    else if (!_isShowingAchievement)
	    {
		    // LAYER_NONE keeps the camera from delivering further events before the next step
		    // takes over.
		    resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		    GoNext();
	    }
	}

	public void OnFinishOpenAnimation()
	{
		if (!_isPlayingAnimation) 
			return;

		// Chains ShowResult, then ShowRankBonus, then ShowEliminateBonus, each incrementDuration
		// apart; with the default 0.25 the last stage runs about 0.75 seconds after this call.
		Singleton<CoroutineUtility>.Instance.WaitAndExecute(incrementDuration, ShowResult);      
		foreach(var controller in _unitControllers)
		{
			controller.animateHp();
		}
        if (_effectModel.win)
            StartCoroutine("StartNextUnitWinVoiceCoroutine");
	}

	private void ShowResult()
	{
		// If ForceFinishAnimation already ran, this pending callback does nothing.
		if (!_isPlayingAnimation)
			return;

		DisplayResult();

		_totalScore += _effectModel.battleResultPoint;
		totalScoreLabel.text = _totalScore.ToString();
		Singleton<SoundManager>.Instance.PlaySE("count01");

		Singleton<CoroutineUtility>.Instance.WaitAndExecute(incrementDuration, ShowRankBonus);
	}

	private void DisplayResult()
	{
		// For example, 0 shows "--", 30 shows "+30", and -15 shows "-15", since negatives already
		// carry their sign.
		resultBonusLabel.text = "--";
		if(_effectModel.battleResultPoint != 0)
		{
			resultBonusLabel.text = string.Empty;
			if(_effectModel.battleResultPoint > 0)
				resultBonusLabel.text = "+";
			resultBonusLabel.text += _effectModel.battleResultPoint.ToString();
		}
	}

	private void ShowRankBonus()
	{
		if (!_isPlayingAnimation)
			return;
		
		DisplayRankBonus();
		
		_totalScore += _effectModel.rankBonusPoint;
		totalScoreLabel.text = _totalScore.ToString();
		Singleton<SoundManager>.Instance.PlaySE("count01");
		
		Singleton<CoroutineUtility>.Instance.WaitAndExecute(incrementDuration, ShowEliminateBonus);
	}

	private void DisplayRankBonus()
	{
		rankBonusLabel.text = "--";
		if(_effectModel.rankBonusPoint != 0)
		{
			rankBonusLabel.text = string.Empty;
			if(_effectModel.rankBonusPoint > 0)
				rankBonusLabel.text = "+";
			rankBonusLabel.text += _effectModel.rankBonusPoint.ToString();
		}
	}

	private void ShowEliminateBonus()
	{
		if (!_isPlayingAnimation)
			return;
		
		DisplayEliminateBonus();
		
		_totalScore *= _effectModel.perfectBonusPoint;
		// The shown final value comes from userAfterPoint, not from _totalScore.
		totalScoreLabel.text = _effectModel.userAfterPoint.ToString();
		Singleton<SoundManager>.Instance.PlaySE("count01");
		
		// Ending the count here does not open achievements; the next OnClick does that.
		_isPlayingAnimation = false;
	}

	private void DisplayEliminateBonus()
	{
		eliminateBonusLabel.text = "--";
		// A multiplier of 1 or less shows "--"; 3 shows "x3".
		if(_effectModel.perfectBonusPoint > 1)
		{
			eliminateBonusLabel.text = "x";
			eliminateBonusLabel.text += _effectModel.perfectBonusPoint.ToString();
		}
	}

	private void ForceFinishAnimation()
	{
		panelTween.enabled = false;
		// Sampling at 1 jumps the panel tween straight to its end state.
		panelTween.Sample(1f, true);
		iTween.Stop(gameObject);

        DisplayResult();
        DisplayRankBonus();
		DisplayEliminateBonus();
		totalScoreLabel.text = _effectModel.userAfterPoint.ToString();

		foreach(var controller in _unitControllers)
		{
			controller.setFinalHp();
		}

		// Re-enables the popup and default layers so the achievement button can receive clicks.
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = (1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT);
		_isPlayingAnimation = false;
		showAchievement();
	}
	private void showAchievement()
	{
		if (!_isShowingAchievement)
			return;
	
		CompAchievementEffectModel achievement = _achievementModel[_achievementIndex++];
		string completeCondition = string.Empty;
			
		// A battleType of 1 selects the defence texts and any other value selects the attack
		// texts; an achievementType outside 1 to 3 leaves the condition empty.
		if(achievement.battleType == 1)	//PvP Defence
		{
			switch(achievement.achievementType)
			{
				case 1:
				    completeCondition = Localization.getText("text_15_1787");
				    break;
				case 2:
				    completeCondition = Localization.getText("text_15_1788");
                    break;
				case 3:
                    completeCondition = Localization.getText("text_15_1789");
                    break;
			}
		}
		else	//PvP Attack
		{
			switch(achievement.achievementType)
			{
				case 1:
                    completeCondition = Localization.getText("text_15_1790");
                    break;
				case 2:
                    completeCondition = Localization.getText("text_15_1791");
                    break;
				case 3:
                    completeCondition = Localization.getText("text_15_1792");
                    break;
			}
		}
			
		string rewardName = string.Empty;
		// A rewardType outside 3 to 7 leaves the name empty and keeps whatever sprite the previous
		// popup set.
		switch(achievement.rewardType)
		{
			case 3:
				rewardName = Localization.getText("text_15_1793");
				AchievementSprite.spriteName = "item_summonblock";
				break;
			case 4:
				rewardName = Localization.getText("text_15_1794");
				AchievementSprite.spriteName = "item_gold";
				break;
			case 5:
				rewardName = Localization.getText("text_15_1795");
				AchievementSprite.spriteName = "item_summonpt";
				break;
			case 6:
				rewardName = Localization.getText("text_15_1796");
				AchievementSprite.spriteName = "item_medal";
				break;
			case 7:
				rewardName = Localization.getText("text_15_1797");
				AchievementSprite.spriteName = "icon_powerup";
				break;
		}
	
		AchievementMessage.text = string.Format(Localization.getText("text_15_1798"), achievement.achievementTarget, completeCondition);
		AchievementReward.text = string.Format(Localization.getText("text_15_1799"), System.Environment.NewLine, rewardName, achievement.rewardId);
		
		// The animation panel is hidden while the popup is shown and restored by
		// OnAchievementButtonClicked.
		animPanel.SetActive(false);
		AchievementPanel.SetActive(true);
	}

	void OnAchievementButtonClicked()
	{
		animPanel.SetActive(true);
		AchievementPanel.SetActive(false);
		
		// Each press closes the current popup and opens the next one; after the last, it cuts
		// input and advances.
		if (_achievementIndex < _achievementModel.Length)
			showAchievement();
		else
		{
			_isShowingAchievement = false;
			resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			GoNext();
		}
	}

	void initRandomVoiceList()
    {
        _randomVoiceList = new List<int>();
	    for (var i=0;i<_unitControllers.Count;i++)
        {
            _randomVoiceList.Add(i);
	    }
        Shuffle(_randomVoiceList);
    }
    /// <summary>
    /// Fisher–Yates shuffle from the end: with 3 items it first swaps a random index in [0,3) into
    /// slot 2, then a random index in [0,2) into slot 1.
    /// </summary>
    void Shuffle<T>(IList<T> list)
    {
        var n = list.Count;
        System.Random rnd = new System.Random();
        while (n > 1)
        {
            int k = rnd.Next(0, n);
            n--;
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
    IEnumerator StartNextUnitWinVoiceCoroutine()
    {
        // Leaves a one-second pause before each voice, including the first.
        yield return new WaitForSeconds(1f);
        _currentVoicePlayingIndex++;
        if (_currentVoicePlayingIndex < _randomVoiceList.Count)
        {
            _unitControllers[_randomVoiceList[_currentVoicePlayingIndex]].PlayWinVoice();
            _mustCheckIfVoiceIsPlaying = true; //for controlling the cut off of win voice when results are advanced
        }
    }

    void StopAllWinVoice()
    {
        // Stops every unit's voice, not just the one currently selected, since OnClick can
        // interrupt at any point in the sequence.
        for (int i = 0; i < _randomVoiceList.Count; i++)
        {
            _unitControllers[_randomVoiceList[i]].StopWinVoice();
        }
    }
}
