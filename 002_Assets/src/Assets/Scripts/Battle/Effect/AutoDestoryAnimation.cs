/*
 * Reports finished once no Animation found under the object at Start is still playing.
 */
using UnityEngine;

/// <summary>アニメーションの再生が終わったら消す</summary>
public class AutoDestoryAnimation : AutoDestory
{
	private Animation[] _animations;

	void Start()
	{
		_animations = GetComponentsInChildren<Animation>();
	}

	protected override bool IsFinished()
	{
		// Until Start has run the array is null, so nothing counts as finished yet.
		if (_animations == null)
		{
			return false;
		}
		foreach (Animation a in _animations)
		{
			if (a != null && a.isPlaying)
			{
				return false;
			}
		}
		return true;
	}
}
