/*
 * Runs the unit-experience step of a quest result screen. Start reads the battle effect model,
 * sets up the rank and multiplier visuals, builds one card per unit entry, and records the largest
 * experience gain. When OnFinishOpenAnimation is called, two iTween value tweens count enhancement
 * points and then unit experience up from zero. After that, the cards animate in turn and win
 * voices play one at a time in shuffled order. The _isPlayingAnimation flag gates every callback,
 * so a click can jump to the final state, and a later click moves on to the next step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class QuestResultUnitExpController : QuestResultStepController {
	public UITweener panelTween;
	public UISprite rankSprite;
	public UISprite expMultipleSprite;
	public UILabel enhancePointLabel;
	public UILabel enhancePointMultipleLabel;
	public UILabel unitExpLabel;
	public UILabel unitExpMultipleLabel;
	public UIGrid unitGrid;
	public GameObject unitPrefab;
	/// <summary>
	/// Length in seconds of each count-up tween. The two tweens run back to back, so the full count
	/// takes twice this.
	/// </summary>
	public float incrementDuration = 0.5f;

	public GameObject QuickSkip;

	private BattleEffectModel _effectModel;

	private List<QuestResultUnitController> _unitControllers = new List<QuestResultUnitController>();

	/// <summary>
	/// Largest unitGainExp among all entries, shown as the single experience figure. For gains 120,
	/// 300 and 80 it holds 300.
	/// </summary>
	private int _unitGainExp;

	private bool _isPlayingAnimation;
	/// <summary>
	/// Counts OnFinishUnitAnimation callbacks and is compared against _unitControllers.Count.
	/// </summary>
	private int _finishUnitAnimationCount;

	/// <summary>
	/// True while a win voice is playing, so Update polls that card until the voice ends.
	/// </summary>
	private bool mustCheckIfVoiceIsPlaying;

	/// <summary>
	/// Starts at -1 because StartNextUnitWinVoiceCoroutine increments it before use, so the first
	/// voice uses entry 0.
	/// </summary>
	private int currentVoicePlayingIndex = -1;
	/// <summary>
	/// Indices into _unitControllers for non-empty cards only, in shuffled order.
	/// </summary>
	private List<int> randomVoiceList;

	private void Awake() {
		if (QuickSkip != null) {
			RegistUIButton(QuickSkip, "OnQuickSkipClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
	}

	public void OnQuickSkipClicked() {
		Singleton<SoundManager>.Instance.StopSE ();
		// DontRequireReceiver keeps SendMessage from logging an error when no handler exists.
		resultPageController.SendMessage("SetQuickSkipState", true, SendMessageOptions.DontRequireReceiver);
		GoNext ();
	}

	private void Start() {
		BattleSelectedModel battleModel = BattleSelectedModel.Get();
		BattleDataModel dataModel = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();
		_effectModel = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();

		// Mass battles hide both sprites, but the multiplier labels below still depend on the
		// bonus.
		if (battleModel.battleType == BattleType.Mass) {
			rankSprite.gameObject.SetActive(false);
			expMultipleSprite.gameObject.SetActive(false);
		} else {
			// The sprite name is built from the lowercased rank, so rank "S" gives "icon_rank_s".
			rankSprite.spriteName = "icon_rank_" + _effectModel.scoreRank.ToLower();
			if (_effectModel.scoreRankBonus > 1) {
				// The bonus is scaled by ten for the sprite name, so a bonus of 2 selects
				// "txt_x20".
				expMultipleSprite.spriteName = "txt_x" + (_effectModel.scoreRankBonus * 10);
			} else {
				expMultipleSprite.gameObject.SetActive(false);
			}
		}
		enhancePointLabel.text = "0";
		unitExpLabel.text = "0";
		if (_effectModel.scoreRankBonus > 1) {
			string multipleText = "x" + _effectModel.scoreRankBonus;
			enhancePointMultipleLabel.text = multipleText;
			unitExpMultipleLabel.text = multipleText;
		} else {
			enhancePointMultipleLabel.gameObject.SetActive(false);
			unitExpMultipleLabel.gameObject.SetActive(false);
		}
		
		if (_effectModel.unitEffect != null) {
			GameObjectUtility.ClearChildren(unitGrid.gameObject);
			_unitControllers = new List<QuestResultUnitController>();
			foreach (var effectModel in _effectModel.unitEffect) {
				// Entries with unitMstId of 0 or less get no card, but they still count toward
				// _unitGainExp below.
				if (effectModel.unitMstId > 0) {
					var child = GameObjectUtility.AddChild(unitGrid.gameObject, unitPrefab);
					var unitController = child.GetComponent<QuestResultUnitController>();
					unitController.Init(dataModel, effectModel);
					_unitControllers.Add(unitController);
				}
			}
			unitGrid.Reposition();
		}
		
		_unitGainExp = 0;
		if (_effectModel.unitEffect != null) {
			foreach (var effectModel in _effectModel.unitEffect) {
				_unitGainExp = Mathf.Max(_unitGainExp, effectModel.unitGainExp);
			}
		}

		initRandomVoiceList ();
		// This is set last, so tween and coroutine callbacks return early until setup has
		// finished.
		_isPlayingAnimation = true;
	}

	void Update() {
		if (mustCheckIfVoiceIsPlaying) {
			// When the tracked voice ends, it is stopped and the next one is scheduled through the
			// coroutine.
			int unitControllerIndex = randomVoiceList [currentVoicePlayingIndex];
			if (!_unitControllers [unitControllerIndex].VoiceIsPlaying ()) {
				mustCheckIfVoiceIsPlaying = false;
				_unitControllers [unitControllerIndex].StopWinVoice ();
				StartCoroutine ("StartNextUnitWinVoiceCoroutine");
			}
		}
	}

	public override void OnClick() {
		if (_isPlayingAnimation) {
			ForceFinishAnimation();
			return;
		}
		// On the click after the animations, input is blocked by narrowing the mask before
		// coroutines and voices are stopped and the step advances.
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		StopCoroutine("StartUnitWinVoiceCoroutine");
		StopCoroutine("StartUnitAnimationCoroutine");
		StopAllWinVoice ();
		GoNext();
	}

	/// <summary>
	/// Skipped when quick skip is on or for Joint, Competition, Pvp and Tower battles.
	/// </summary>
	public override bool IsSkip() {
		if (resultPageController.GetQuickSkipState ()) {
			return true;
		}

		BattleSelectedModel battleModel = BattleSelectedModel.Get();
		bool skip = false;
		switch (battleModel.battleType) {
			case BattleType.Joint:
			case BattleType.Competition:
			case BattleType.Pvp:
			case BattleType.Tower:
				skip = true;
			break;
		}
		return skip;
	}

	private void initRandomVoiceList() {
		randomVoiceList = new List<int> ();
		for (int i = 0; i < _unitControllers.Count; i++) {
			if (!_unitControllers[i].IsEmpty()) {
				randomVoiceList.Add (i);
			}
		}
		Shuffle<int> (randomVoiceList);
	}

	public void OnFinishOpenAnimation() {
		if (!_isPlayingAnimation) {
			return;
		}

		StartEnhancePointIncrement();
	}

	private void StartEnhancePointIncrement() {
		if (!_isPlayingAnimation) {
			return;
		}

		// iTween ValueTo calls the named onupdate method on this object with the interpolated
		// value, then calls oncomplete at the end.
		var hash = new Hashtable();
		hash["name"] = "enhancePointIncrement";
		hash["from"] = 0f;
		hash["to"] = (float)_effectModel.strengthenPoint;
		hash["time"] = incrementDuration;
		hash["onupdate"] = "OnUpdateEnhancePointLabel";
		hash["oncomplete"] = "OnCompleteEnhancePointIncrement";
		iTween.ValueTo(gameObject, hash);
		AudioClip clip = Singleton<SoundManager>.Instance.GetSE ("count01");
		// The count sound is stopped by OnCompleteUnitExpIncrement or ForceFinishAnimation.
		Singleton<SoundManager>.Instance.PlaySE (clip, 1f, false, true);
	}

	private void OnUpdateEnhancePointLabel(float value) {
		if (!_isPlayingAnimation) {
			return;
		}

		enhancePointLabel.text = Mathf.RoundToInt(value).ToString();
	}

	private void OnCompleteEnhancePointIncrement() {
		if (!_isPlayingAnimation) {
			return;
		}

		// Writes the exact total in case the last rounded update fell short.
		enhancePointLabel.text = _effectModel.strengthenPoint.ToString();
		StartUnitExpIncrement();
	}

	private void StartUnitExpIncrement() {
		if (!_isPlayingAnimation) {
			return;
		}

		var hash = new Hashtable();
		hash["name"] = "unitExpIncrement";
		hash["from"] = 0f;
		hash["to"] = (float)_unitGainExp;
		hash["time"] = incrementDuration;
		hash["onupdate"] = "OnUpdateUnitExpLabel";
		hash["oncomplete"] = "OnCompleteUnitExpIncrement";
		iTween.ValueTo(gameObject, hash);
	}

	private void OnUpdateUnitExpLabel(float value) {
		if (!_isPlayingAnimation) {
			return;
		}

		unitExpLabel.text = Mathf.RoundToInt(value).ToString();
	}

	private void OnCompleteUnitExpIncrement() {
		if (!_isPlayingAnimation) {
			return;
		}

		unitExpLabel.text = _unitGainExp.ToString();
		Singleton<SoundManager>.Instance.StopSE ();
		// The voice sequence begins one second later because of the wait inside its coroutine.
		StartCoroutine("StartUnitAnimationCoroutine");
		StartCoroutine ("StartNextUnitWinVoiceCoroutine");
		// Re-enables clicks on the popup and default layers so the player can skip the card
		// animations.
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;
	}

	private IEnumerator StartUnitAnimationCoroutine() {
		if (!_isPlayingAnimation) {
			yield break;
		}

		foreach (var controller in _unitControllers) {
			// Each card starts 0.1 s after the previous one, so the fifth card starts at 0.5 s.
			yield return new WaitForSeconds(0.1f);
			if (!_isPlayingAnimation) {
				break;
			}
			controller.StartAnimation(OnFinishUnitAnimation);
		}
	}

	private void OnFinishUnitAnimation() {
		// Pre-increment: with three cards the first two calls return and the third ends the
		// animation.
		if (++_finishUnitAnimationCount < _unitControllers.Count) {
			return;
		}

		_isPlayingAnimation = false;
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;
	}

	/// <summary>
	/// Shows the final state at once: the panel tween is sampled at its end, both count tweens
	/// stop, and labels get their totals. The voice sequence is left running.
	/// </summary>
	private void ForceFinishAnimation() {
		panelTween.enabled = false;
		panelTween.Sample(1f, true);
		iTween.Stop(gameObject);
		StopCoroutine("StartUnitAnimationCoroutine");
		enhancePointLabel.text = _effectModel.strengthenPoint.ToString();
		unitExpLabel.text = _unitGainExp.ToString();
		foreach (var controller in _unitControllers) {
			controller.ForceFinishAnimation();
		}
		Singleton<SoundManager>.Instance.StopSE ();
		_isPlayingAnimation = false;
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;
	}

	private IEnumerator StartNextUnitWinVoiceCoroutine() {
		// Each voice is preceded by a one-second pause.
		yield return new WaitForSeconds (1f);

		currentVoicePlayingIndex++;
		if (currentVoicePlayingIndex < randomVoiceList.Count) {
			_unitControllers [randomVoiceList [currentVoicePlayingIndex]].PlayWinVoice ();
			mustCheckIfVoiceIsPlaying = true;
		}
	}

	private void StopAllWinVoice() {
		for (int i = 0; i < randomVoiceList.Count; i++) {
			_unitControllers [randomVoiceList [i]].StopWinVoice ();
		}
	}

	/// <summary>
	/// Fisher–Yates shuffle. As n counts down from Count, a random index in [0, n) is swapped with
	/// position n-1. For three items, slot 2 is filled from any of three, then slot 1 from the
	/// remaining two.
	/// </summary>
	private void Shuffle<T>(IList<T> list) {
		int n = list.Count;
		System.Random random = new System.Random();
		while (n > 1) {
			int k = random.Next(0, n);
			n--;
			T temp = list[k];
			list[k] = list[n];
			list[n] = temp;
		}
	}
}
