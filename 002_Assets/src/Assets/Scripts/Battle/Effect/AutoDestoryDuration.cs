/*
 * Start fixes a finish time duration seconds ahead, and IsFinished turns true once Time.time
 * reaches it.
 */
using UnityEngine;

/// <summary>duration 秒たったら消す</summary>
public class AutoDestoryDuration : AutoDestory
{
	public float duration;

	/// <summary>
	/// -1 keeps IsFinished false before Start has run.
	/// </summary>
	private float _finishTime = -1f;

	void Start()
	{
		_finishTime = Time.time + duration;
	}

	protected override bool IsFinished()
	{
		return _finishTime >= 0f && Time.time >= _finishTime;
	}
}
