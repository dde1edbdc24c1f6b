using UnityEngine;

// A unit's animation timings (on its BattleUnit).
[System.Serializable]
public class UnitAnimationSetting
{
	[Range(0f, 1f)] public float alphaStartFraction = 0.2f;	// die effect time (fraction) at which the unit starts to fade
	[Range(0f, 1f)] public float alphaEndFraction = 0.8f;	// and is gone
	public bool useUltraSkillAnimation;						// else the cut-in plays
	public float cutinDuration = 2f;
	public float breakMotionDuration = 1f;
}
