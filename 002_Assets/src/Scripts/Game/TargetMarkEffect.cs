/*
 * Shows a target mark while the unit is targeted. On set it makes the root visible and restarts
 * every child tween from its beginning; on unset it only hides the root.
 */
using UnityEngine;

public class TargetMarkEffect : UnitBaseBehaviour {

	public InvisibleUIWidget root;

	UITweener[] _tweens;

	protected override void OnInit() {
		unitContext.OnSetTarget += OnSetTarget;
		unitContext.OnUnsetTarget += OnUnsetTarget;
		_tweens = gameObject.GetComponentsInChildren<UITweener>();
	}

	/// <summary>
	/// ターゲット設定
	/// </summary>
	void OnSetTarget() {
		root.Visible();
		foreach (var tween in _tweens) {
			tween.enabled = true;
			tween.Reset();
			tween.Play();
		}
	}

	/// <summary>
	/// ターゲット設定解除
	/// </summary>
	void OnUnsetTarget() {
		root.Invisible();
	}
}
