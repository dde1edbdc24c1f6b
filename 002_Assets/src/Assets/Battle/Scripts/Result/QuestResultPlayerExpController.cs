/*
 * Animates the player's rank experience and gold gain as one step of the quest result screen.
 * Start draws the before-battle values, or a full MAX bar when the model's rank or next experience
 * is negative. OnFinishOpenAnimation runs iTween segments through OnUpdateExp and OnCompleteExp
 * until the final rank shows, and then counts gold up through OnUpdateGold and OnCompleteGold.
 * _isPlayingAnimation stays set until the gold count ends or a click forces the finish, and
 * OnClick uses it to choose between finishing and advancing.
 */
using UnityEngine;
using Daldatra;
using System.Collections;

public class QuestResultPlayerExpController : QuestResultStepController
{
	public UITweener panelTween;
	public UILabel expLabel;
	public UILabel expPlusLabel;
	public UILabel goldLabel;
	public UISlider expSlider;
	public UILabel nextRankExpLabel;
	public UILabel maxLevel;
	public GameObject QuickSkip;

	public float incrementDuration = 0.5f;
	
	BattleEffectModel _effectModel;
	/// <summary>
	/// Experience span of the rank the bar shows (exp plus next), so a bar fraction times this
	/// gives the label values.
	/// </summary>
	int _maxExp;
	int _currentRank;
	bool _isPlayingAnimation;

	void Awake()
	{
		if( QuickSkip != null )
			RegistUIButton( QuickSkip, "OnQuickSkipClicked" );
	}
	public void OnQuickSkipClicked()
	{
		Singleton<SoundManager>.Instance.StopSE();
		resultPageController.SendMessage("SetQuickSkipState", true, SendMessageOptions.DontRequireReceiver);
		GoNext();
	}

	private void Start()
	{
		_effectModel = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();

		_isPlayingAnimation = true;
		if(_effectModel.rankExp < 0 || _effectModel.nextExp < 0)
		{
			if(_effectModel.playerAfter.level == _effectModel.playerMaxLevel)
				maxLevel.enabled = true;
			expLabel.text = "MAX";
			expPlusLabel.text = string.Empty;
			nextRankExpLabel.text = "0";
			expSlider.value = 1f;
		}
		else
		{
			// Example: before exp 40 and next 60 give a _maxExp of 100 and a bar at 0.4.
			_maxExp = _effectModel.playerBefore.exp + _effectModel.playerBefore.nextExp;
			_currentRank = _effectModel.playerBefore.level;
			expLabel.text = _effectModel.playerBefore.exp.ToString();
			expPlusLabel.text = string.Format(Localization.getText("text_13_650"), _effectModel.playerGainExp);
			nextRankExpLabel.text = _effectModel.playerBefore.nextExp.ToString();
			expSlider.value = (float)_effectModel.playerBefore.exp / (float)_maxExp;

		}
		if(_effectModel.playerBefore.level == _effectModel.playerMaxLevel)
			maxLevel.enabled = true;
		goldLabel.text = string.Format("{0}", 0);
	}

	public override void OnClick()
	{
		if (_isPlayingAnimation)
		{
			ForceFinishAnimation();
		}
		else
		{
			GoNext();
		}
	}

	public override bool IsSkip()
	{
		// Skipped once quick skip is on, and in PvP and Tower battles.
		if( resultPageController.GetQuickSkipState() )
            return true;

		var battleSelect = BattleSelectedModel.Get();
		bool isSkip = false;
		switch (battleSelect.battleType)
        {
	        case BattleType.Pvp:
	        case BattleType.Tower:
				isSkip = true;
	            break;
        }
		return isSkip;
	}

	public void OnFinishOpenAnimation()
	{
		// In the MAX case no experience segment runs; the count sound plays and gold counts up
		// from zero.
		if(_effectModel.rankExp < 0 || _effectModel.nextExp < 0)
		{
			AudioClip clip = Singleton<SoundManager>.Instance.GetSE("count01");
			Singleton<SoundManager>.Instance.PlaySE(clip, 1f, false, true);
			StartGoldIncrement(0f, _effectModel.gold);
			return;
		}
		else if (!_isPlayingAnimation)
		{
			return;
		}

		if(_currentRank < _effectModel.playerAfter.level)
			StartExpIncrement((float)_effectModel.playerBefore.exp/(float)_maxExp, 1f);
		else
			StartExpIncrement((float)_effectModel.playerBefore.exp/(float)_maxExp, (float)_effectModel.playerAfter.exp/(float)_maxExp);
	}

	private void StartExpIncrement(float from, float to)
	{
		if (!_isPlayingAnimation)
			return;

		string animName = "playerExpIncrement";
		iTween.StopByName(animName);
		
		Hashtable ht = new Hashtable();
		ht["name"] = animName;
		ht["from"] = from;
		ht["to"] = to;
		ht["time"] = incrementDuration;
		ht["onupdate"] = "OnUpdateExp";
		ht["oncomplete"] = "OnCompleteExp";
		
		iTween.ValueTo(gameObject, ht);

		// The count sound starts again with every experience segment.
		AudioClip clip = Singleton<SoundManager>.Instance.GetSE("count01");
		Singleton<SoundManager>.Instance.PlaySE(clip, 1f, false, true);
	}

	void OnUpdateExp(float value)
	{
		if (!_isPlayingAnimation)
			return;

		expSlider.value = value;
		// At 0.4 with a _maxExp of 100 the labels read 40 and 60; the int casts truncate, so at
		// 0.333 they read 33 and 66.
		expLabel.text = ((int)(_maxExp * value)).ToString();
		nextRankExpLabel.text = ((int)(_maxExp * (1f-value))).ToString();
	}

	void OnCompleteExp()
	{
		if (!_isPlayingAnimation)
			return;

		// Once the final rank shows, the exact values replace the truncated ones and the gold
		// count begins.
		if(_currentRank == _effectModel.playerAfter.level)
		{
			if(_currentRank == _effectModel.playerMaxLevel)
				maxLevel.enabled = true;
			expSlider.value = (float)_effectModel.playerAfter.exp / (float)_maxExp;
			expLabel.text = _effectModel.playerAfter.exp.ToString();
			nextRankExpLabel.text = _effectModel.playerAfter.nextExp.ToString();

			StartGoldIncrement(0f, _effectModel.gold);
			return;
		}
		else
		{
			// A rank-up jumps straight to the final rank and its span, however many ranks were
			// gained. Example: before rank 3 at 40 of 100, and final rank 5 with exp 20 and next
			// 180: the bar runs 0.4 to 1, then _maxExp becomes 200 and it runs 0 to 0.1.
			_maxExp = _effectModel.playerAfter.exp + _effectModel.playerAfter.nextExp;
			_currentRank = _effectModel.playerAfter.level;
		}
		StartExpIncrement(0f, (float)_effectModel.playerAfter.exp / (float)_maxExp);
	}

	private void ForceFinishAnimation()
	{
		panelTween.enabled = false;
		panelTween.Sample(1f, true);

		iTween.Stop(gameObject);
		_isPlayingAnimation = false;
		if(_effectModel.playerAfter.level == _effectModel.playerMaxLevel)
			maxLevel.enabled = true;
		goldLabel.text = _effectModel.gold.ToString();

		if(!(_effectModel.rankExp < 0 || _effectModel.nextExp < 0))
		{
			_maxExp = _effectModel.playerAfter.exp + _effectModel.playerAfter.nextExp;
			expSlider.value = (float)_effectModel.playerAfter.exp / (float)_maxExp;
			expLabel.text = _effectModel.playerAfter.exp.ToString();
			nextRankExpLabel.text = _effectModel.playerAfter.nextExp.ToString();
		}

		Singleton<SoundManager>.Instance.StopSE();
		// A forced finish also moves on by itself through WaitAndGoNext with 0.5, with no second
		// click.
		StartCoroutine(WaitAndGoNext(0.5f));
	}

	private void StartGoldIncrement(float from, float to)
	{
		if (!_isPlayingAnimation)
			return;
		
		string animName = "playerGoldIncrement";
		iTween.StopByName(animName);
		
		Hashtable ht = new Hashtable();
		ht["name"] = animName;
		ht["from"] = from;
		ht["to"] = to;
		ht["time"] = incrementDuration;
		ht["onupdate"] = "OnUpdateGold";
		ht["oncomplete"] = "OnCompleteGold";
		
		iTween.ValueTo(gameObject, ht);
	}

	void OnUpdateGold(float value)
	{
		if (!_isPlayingAnimation)
			return;
		
		goldLabel.text = ((int)value).ToString();
	}


	void OnCompleteGold()
	{
		// The sound stops before the flag check, and the exact gold replaces the truncated tween
		// value; clearing the flag lets the next click advance.
		Singleton<SoundManager>.Instance.StopSE();
		if (!_isPlayingAnimation)
			return;
		
		goldLabel.text = _effectModel.gold.ToString();

		_isPlayingAnimation = false;
	}
}
