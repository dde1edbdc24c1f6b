/*
 * Plays a results-screen step that counts up the max combo and four score bonuses one after
 * another, then stamps the no-injury and finisher icons and reveals the score rank. Each count
 * stage starts an iTween value tween. Its update callback writes a running label, and its complete
 * callback adds that bonus to _totalScore and starts the next stage; a stage whose value is zero
 * is passed over at once. The icon stages wait for the public OnFinish callbacks before moving on.
 * Every stage checks _isPlayingAnimation, so after a click force-finishes the step, any late
 * callbacks do nothing. Start also unlocks combo achievements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestResultScoreController : QuestResultStepController
{
	public UITweener panelTween;
	public UILabel comboLabel;
	public UILabel clearBonusLabel;
	public UILabel comboBonusLabel;
	public UILabel noInjuredBonusLabel;
	public UILabel ougiFinishBonusLabel;
	public UILabel totalScoreLabel;
	public float incrementDuration = 0.5f;
	public GameObject noInjuredOnSprite;
	public GameObject noInjuredOffSprite;
	public GameObject ougiFinishOnSprite;
	public GameObject ougiFinishOffSprite;
	public GameObject rankYetSprite;
	public UISprite rankSprite;
	public UISprite expMultipleSprite;
	public Animation shakePanelAnimation;

	public GameObject QuickSkip;

	private BattleEffectModel _effectModel;
	private string _comboFormat;
	private long _totalScore;
	private bool _isPlayingAnimation;

	// 実績解除
	private Dictionary<int, string> achivementsIds = new Dictionary<int, string>() {
		{50, "ACHIEVEMENT_ID_COMBO_50"},						// 50コンボ！
		{100, "ACHIEVEMENT_ID_COMBO_100"},						// 100コンボ！
		{200, "ACHIEVEMENT_ID_COMBO_200"},						// 200コンボ！
		{300, "ACHIEVEMENT_ID_COMBO_300"},						// 300コンボ！！
		{400, "ACHIEVEMENT_ID_COMBO_400"},						// 400コンボ！！
		{500, "ACHIEVEMENT_ID_COMBO_500"},						// 500コンボ！！
		{600, "ACHIEVEMENT_ID_COMBO_600"},						// 600コンボ！！！
		{700, "ACHIEVEMENT_ID_COMBO_700"},						// 700コンボ！！！
		{800, "ACHIEVEMENT_ID_COMBO_800"},						// 800コンボ！！！
		{900, "ACHIEVEMENT_ID_COMBO_900"},						// 900コンボ！！！
		{1000, "ACHIEVEMENT_ID_COMBO_1000"},						// 1000コンボ
	};

	/// <summary>
	/// Optional skip button; when it is assigned, a click is routed by method name to
	/// OnQuickSkipClicked.
	/// </summary>
	void Awake()
	{
		if (QuickSkip != null)
		{
			RegistUIButton(QuickSkip,
				"OnQuickSkipClicked",
				UIButtonMessage.Trigger.OnClick);
		}
	}

	public void OnQuickSkipClicked()
	{
		Singleton<SoundManager>.Instance.StopSE();
		// Tells the page controller, if it has a receiver, to enter quick-skip state, then leaves
		// this step at once.
		resultPageController.SendMessage("SetQuickSkipState",
			true,
			SendMessageOptions.DontRequireReceiver);
		GoNext();
	}

	void Start()
	{
		_effectModel = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();

		// The localized text is filled with the final combo here, and the result is used again as
		// a format string for the running count.
		_comboFormat = string.Format(Daldatra.Localization.getText("text_max_combo_count"), _effectModel.combo.ToString());
		comboLabel.text = string.Format(_comboFormat, "0");
		clearBonusLabel.text = "0";
		comboBonusLabel.text = "0";
		noInjuredBonusLabel.text = "0";
		ougiFinishBonusLabel.text = "0";
		totalScoreLabel.text = "0";
		noInjuredOnSprite.SetActive(false);
		noInjuredOffSprite.SetActive(true);
		ougiFinishOnSprite.SetActive(false);
		ougiFinishOffSprite.SetActive(true);
		rankYetSprite.SetActive(true);
		rankSprite.gameObject.SetActive(false);
		expMultipleSprite.gameObject.SetActive(false);

		// Reset state: nothing counted yet, and the sequence counts as playing until
		// OnFinishRankIconAnimation or ForceFinishAnimation clears the flag.
		_totalScore = 0;
		_isPlayingAnimation = true;

		// 実績解除
		unLockAchivment(_effectModel.combo);
	}

	public override bool IsSkip()
	{
		// Once quick skip is on, every later step that checks this is passed over too.
		if (resultPageController.GetQuickSkipState()) return true;

		var battleSelectedModel = BattleSelectedModel.Get();
		bool result = false;
		// Only the four listed battle types skip this step; every other type returns false.
		switch (battleSelectedModel.battleType)
		{
			// 共闘, 対戦, 物量, PVPのときはスキップする
			case BattleType.Joint:
			case BattleType.Competition:
			case BattleType.Mass:
			case BattleType.Pvp:
				result = true;
				break;
		}
		return result;
	}

	public override void OnClick()
	{
		// The first click while counting jumps to the end state; the next click advances.
		if (_isPlayingAnimation)
		{
			ForceFinishAnimation();
		}
		else
		{
			// Input is shut off to LAYER_NONE before advancing, so further taps are not received
			// during the change.
			resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask =
				1 << Config.LAYER_NONE;
			GoNext();
		}
	}

	#region コールバック

	public void OnFinishOpenAnimation()
	{
		if (!_isPlayingAnimation) return;

		StartComboIncrement();
	}

	void StartComboIncrement()
	{
		if (!_isPlayingAnimation) return;

		// With no combo there is nothing to count, so control goes straight to the clear bonus and
		// the count sound is never started.
		if (_effectModel.combo == 0)
		{
			StartClearBonusIncrement();
		}
		else
		{
			var args = new Hashtable();
			args["name"] = "comboIncrement";
			args["from"] = 0f;
			// The combo tween uses floats; the bonus tweens below pass doubles, and each update
			// callback's parameter type must match what its tween passes.
			args["to"] = (float) _effectModel.combo;
			args["time"] = incrementDuration;
			args["onupdate"] = "OnUpdateComboLabel";
			args["oncomplete"] = "OnCompleteComboIncrement";
			iTween.ValueTo(gameObject, args);

			var se = Singleton<SoundManager>.Instance.GetSE("count01");
			// This count sound keeps playing through the bonus stages and is stopped only when the
			// counting ends.
			Singleton<SoundManager>.Instance.PlaySE(se, 1, false, true);
		}
	}

	void OnUpdateComboLabel(float value)
	{
		if (!_isPlayingAnimation) return;

		// Rounds the tweened float for display; for example, 12.6 shows as 13.
		comboLabel.text = string.Format(_comboFormat, Mathf.RoundToInt(value));
	}

	void OnCompleteComboIncrement()
	{
		if (!_isPlayingAnimation) return;

		comboLabel.text = string.Format(_comboFormat, _effectModel.combo);
		StartClearBonusIncrement();
	}

	void StartClearBonusIncrement()
	{
		if (!_isPlayingAnimation) return;

		if (_effectModel.basicScore == 0)
		{
			StartComboBonusIncrement();
		}
		else
		{
			var args = new Hashtable();
			args["name"] = "ClearBonusIncrement";
			args["from"] = 0D;
			args["to"] = (double) _effectModel.basicScore;
			args["time"] = incrementDuration;
			args["onupdate"] = "OnUpdateClearBonusLabel";
			args["oncomplete"] = "OnCompleteClearBonusIncrement";
			iTween.ValueTo(gameObject, args);
		}
	}

	void OnUpdateClearBonusLabel(double v)
	{
		if (!_isPlayingAnimation) return;

		// Truncates the tweened value, so 1234.9 shows as 1234; the complete callback then writes
		// the exact value.
		var intValue = (long) v;
		clearBonusLabel.text = intValue.ToString();
		// _totalScore is still zero at this stage, so the running total equals the clear bonus.
		totalScoreLabel.text = intValue.ToString();
	}

	void OnCompleteClearBonusIncrement()
	{
		if (!_isPlayingAnimation) return;

		// Each complete callback adds its bonus to _totalScore so that the next stage's running
		// total starts from there.
		_totalScore += _effectModel.basicScore;
		clearBonusLabel.text = _effectModel.basicScore.ToString();
		totalScoreLabel.text = _totalScore.ToString();
		StartComboBonusIncrement();
	}

	void StartComboBonusIncrement()
	{
		if (!_isPlayingAnimation) return;

		if (_effectModel.comboScore == 0)
		{
			StartNoInjuredBonusIncrement();
		}
		else
		{
			var args = new Hashtable();
			args["name"] = "ComboBonusIncrement";
			args["from"] = 0D;
			args["to"] = (double) _effectModel.comboScore;
			args["time"] = incrementDuration;
			args["onupdate"] = "OnUpdateComboBonusLabel";
			args["oncomplete"] = "OnCompleteComboBonusIncrement";
			iTween.ValueTo(gameObject, args);
		}
	}

	void OnUpdateComboBonusLabel(double v)
	{
		if (!_isPlayingAnimation) return;

		var intValue = (long) v;
		comboBonusLabel.text = intValue.ToString();
		// Running total is the sum already counted plus this stage's partial value; for example,
		// 500 plus 120 shows 620.
		totalScoreLabel.text = (_totalScore + intValue).ToString();
	}

	void OnCompleteComboBonusIncrement()
	{
		if (!_isPlayingAnimation) return;

		_totalScore += _effectModel.comboScore;
		comboBonusLabel.text = _effectModel.comboScore.ToString();
		totalScoreLabel.text = _totalScore.ToString();
		StartNoInjuredBonusIncrement();
	}

	void StartNoInjuredBonusIncrement()
	{
		if (!_isPlayingAnimation) return;

		if (_effectModel.noInjuryScore == 0)
		{
			StartOugiFinishBonusIncrement();
		}
		else
		{
			var args = new Hashtable();
			args["name"] = "NoInjuredBonusIncrement";
			args["from"] = 0D;
			args["to"] = (double) _effectModel.noInjuryScore;
			args["time"] = incrementDuration;
			args["onupdate"] = "OnUpdateNoInjuredBonusLabel";
			args["oncomplete"] = "OnCompleteNoInjuredBonusIncrement";
			iTween.ValueTo(gameObject, args);
		}
	}

	void OnUpdateNoInjuredBonusLabel(double v)
	{
		if (!_isPlayingAnimation) return;

		var intValue = (long) v;
		noInjuredBonusLabel.text = intValue.ToString();
		totalScoreLabel.text = (_totalScore + intValue).ToString();
	}

	void OnCompleteNoInjuredBonusIncrement()
	{
		if (!_isPlayingAnimation) return;

		_totalScore += _effectModel.noInjuryScore;
		noInjuredBonusLabel.text = _effectModel.noInjuryScore.ToString();
		totalScoreLabel.text = _totalScore.ToString();
		StartOugiFinishBonusIncrement();
	}

	void StartOugiFinishBonusIncrement()
	{
		if (!_isPlayingAnimation) return;

		if (_effectModel.esotericFinishedScore == 0)
		{
			// With no finisher bonus to count, the count sound is stopped here instead of in the
			// complete callback.
			Singleton<SoundManager>.Instance.StopSE();
			StartNoInjureIconAnimation();
		}
		else
		{
			var args = new Hashtable();
			args["name"] = "OugiFinishBonusIncrement";
			args["from"] = 0D;
			args["to"] = (double) _effectModel.esotericFinishedScore;
			args["time"] = incrementDuration;
			args["onupdate"] = "OnUpdateOugiFinishBonusLabel";
			args["oncomplete"] = "OnCompleteOugiFinishBonusIncrement";
			iTween.ValueTo(gameObject, args);
		}
	}

	void OnUpdateOugiFinishBonusLabel(double v)
	{
		if (!_isPlayingAnimation) return;

		var intValue = (long) v;
		ougiFinishBonusLabel.text = intValue.ToString();
		totalScoreLabel.text = (_totalScore + intValue).ToString();
	}

	void OnCompleteOugiFinishBonusIncrement()
	{
		if (!_isPlayingAnimation) return;

		_totalScore += _effectModel.esotericFinishedScore;
		ougiFinishBonusLabel.text = _effectModel.esotericFinishedScore.ToString();
		// The final total shown is the model's score and not the summed _totalScore.
		totalScoreLabel.text = _effectModel.score.ToString();
		Singleton<SoundManager>.Instance.StopSE();
		StartNoInjureIconAnimation();
	}

	void StartNoInjureIconAnimation()
	{
		if (!_isPlayingAnimation) return;

		// Without a no-injury result the stamp is passed over; otherwise the chain pauses until
		// OnFinishNoInjureIconAnimation is called.
		if (!_effectModel.noInjury)
		{
			StartOugiFinishIconAnimation();
		}
		else
		{
			noInjuredOnSprite.SetActive(true);
			Singleton<SoundManager>.Instance.PlaySE("stamp01");
		}
	}

	public void OnFinishNoInjureIconAnimation()
	{
		if (!_isPlayingAnimation) return;

		// Hides the off sprite only after the stamp has finished, so one of the two is always
		// visible.
		noInjuredOffSprite.SetActive(false);
		StartOugiFinishIconAnimation();
	}

	void StartOugiFinishIconAnimation()
	{
		if (!_isPlayingAnimation) return;

		// Same pattern as the no-injury stamp: either go straight to the rank, or wait for
		// OnFinishOugiFinishIconAnimation.
		if (!_effectModel.isFinishedByEsoteric)
		{
			StartRankIconAnimation();
		}
		else
		{
			ougiFinishOnSprite.SetActive(true);
			Singleton<SoundManager>.Instance.PlaySE("stamp01");
		}
	}

	public void OnFinishOugiFinishIconAnimation()
	{
		if (!_isPlayingAnimation) return;

		ougiFinishOffSprite.SetActive(false);
		StartRankIconAnimation();
	}

	void StartRankIconAnimation()
	{
		if (!_isPlayingAnimation) return;

		// Enables the tweeners on the placeholder rank sprite while the real rank sprite is
		// switched on.
		foreach (var tweener in rankYetSprite.GetComponents<UITweener>())
		{
			tweener.enabled = true;
		}
		// The sprite name is built from the lower-cased rank letter, for example "S" gives
		// "icon_rank_s".
		rankSprite.spriteName = "icon_rank_" + _effectModel.scoreRank.ToLower();
		rankSprite.gameObject.SetActive(true);
		// A multiplier is shown only above 1; for example, a bonus of 2 selects "txt_x20".
		if (_effectModel.scoreRankBonus > 1)
		{
			expMultipleSprite.spriteName = "txt_x" + _effectModel.scoreRankBonus * 10;
			expMultipleSprite.gameObject.SetActive(true);
		}

		// The second stamp sound is delayed 0.7 seconds by a coroutine.
		StartCoroutine(PlaySELater("stamp02", 0.7f));
	}

	private System.Collections.IEnumerator PlaySELater(string name, float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		Singleton<SoundManager>.Instance.PlaySE(name);
	}

	/// <summary>
	/// The final callback has no guard: it ends the sequence, clears the flag and opens input to
	/// the popup and default layers.
	/// </summary>
	public void OnFinishRankIconAnimation()
	{
		rankYetSprite.SetActive(false);
		shakePanelAnimation.enabled = true;
		shakePanelAnimation.Play();
		_isPlayingAnimation = false;
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask
			= (1 << Config.LAYER_2DPOPUP) | (1 << Config.LAYER_DEFAULT);
	}

	#endregion

	void ForceFinishAnimation()
	{
		// Stops the opening panel tween and samples it at its end, so the panel shows in its final
		// state.
		panelTween.enabled = false;
		panelTween.Sample(1, true);
		// Stopping every iTween on this object halts the count tweens, so no update or complete
		// callback overwrites the final values written below.
		iTween.Stop(gameObject);
		comboLabel.text = string.Format(_comboFormat, _effectModel.combo);
		clearBonusLabel.text = _effectModel.basicScore.ToString();
		comboBonusLabel.text = _effectModel.comboScore.ToString();
		noInjuredBonusLabel.text = _effectModel.noInjuryScore.ToString();
		ougiFinishBonusLabel.text = _effectModel.esotericFinishedScore.ToString();
		totalScoreLabel.text = _effectModel.score.ToString();
		// Each stamp that applies has its tweeners jumped to the end and its on and off sprites
		// set as after a full play.
		if (_effectModel.noInjury)
		{
			foreach (var tweener in noInjuredOnSprite.GetComponents<UITweener>())
			{
				tweener.enabled = false;
				tweener.Sample(1, true);
			}
			noInjuredOnSprite.SetActive(true);
			noInjuredOffSprite.SetActive(false);
		}
		if (_effectModel.isFinishedByEsoteric)
		{
			foreach (var tweener in ougiFinishOnSprite.GetComponents<UITweener>())
			{
				tweener.enabled = false;
				tweener.Sample(1, true);
			}
			ougiFinishOffSprite.SetActive(false);
			ougiFinishOnSprite.SetActive(true);
		}
		rankSprite.spriteName = "icon_rank_" + _effectModel.scoreRank.ToLower();
		foreach (var tweener in rankSprite.GetComponents<UITweener>())
		{
			tweener.enabled = false;
			tweener.Sample(1, true);
		}
		rankYetSprite.SetActive(false);
		rankSprite.gameObject.SetActive(true);
		// The shake is disabled rather than played when the sequence is skipped.
		shakePanelAnimation.enabled = false;
		Singleton<SoundManager>.Instance.StopSE();
		// Clearing the flag makes any callback still pending return early.
		_isPlayingAnimation = false;
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask
			= (1 << Config.LAYER_2DPOPUP) | (1 << Config.LAYER_DEFAULT);
	}

	/// <summary>
	/// For example, a combo of 250 unlocks 50, 100 and 200, then stops at 300; a combo under 50
	/// unlocks nothing.
	/// </summary>
	public void unLockAchivment(int comboCnt)
	{
		List<int> list = new List<int>(achivementsIds.Keys);
		foreach (var item in list)
		{
			if (comboCnt < item)
			{
				break;
			}
			string id = string.Empty;
			achivementsIds.TryGetValue(item, out id);

			// 実績アンロックリクエスト
			GameManager.Instance.UnlockAchievement(id);
		}
	}

}
