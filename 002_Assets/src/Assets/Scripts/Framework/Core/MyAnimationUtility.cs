using UnityEngine;

public static class MyAnimationUtility
{
	// Plays clip from normalized time at speed (negative plays it back).
	public static void PlayAnimation(GameObject go, string clip, float normalizedTime, float speed)
	{
		Animation anim = go.animation;
		if (anim == null) return;
		foreach (AnimationState state in anim)
		{
			if (state.name == clip)
			{
				state.time = normalizedTime * state.length;
				state.speed = speed;
			}
		}
		anim.Play(clip);
	}

	// A fade-in tween on go, left disabled for the caller to start.
	public static void SetTweenAlpha(GameObject go)
	{
		TweenAlpha tween = go.GetComponent<TweenAlpha>();
		if (tween == null) tween = go.AddComponent<TweenAlpha>();
		tween.from = 0f;
		tween.to = 1f;
		tween.duration = 0.5f;
		tween.Reset();
		tween.enabled = false;
	}
}
