using UnityEngine;

// Battle speed: a play speed (normal or fast), temporary scales over it, and a pause.
public class TimeManager : Singleton<TimeManager>
{
	private const float FAST_PLAY_SPEED = 1.5f;
	private const float SLOW_MOTION_SCALE = 0.2f;

	private float playSpeed = 1f;
	private float scale = 1f;
	private bool stopped;

	public void Stop()
	{
		stopped = true;
		Apply();
	}

	public void Resume()
	{
		stopped = false;
		Apply();
	}

	// keep: the scale becomes the play speed that ResetPlaySpeed returns to.
	public void SetTimeScale(float timeScale, bool keep)
	{
		scale = timeScale;
		if (keep) playSpeed = timeScale;
		Apply();
	}

	public void ResetTimeScale()
	{
		playSpeed = 1f;
		scale = 1f;
		stopped = false;
		Apply();
	}

	public void SetNormalPlaySpeed()
	{
		SetTimeScale(1f, true);
	}

	public void SetFastPlaySpeed()
	{
		SetTimeScale(FAST_PLAY_SPEED, true);
	}

	public void ResetPlaySpeed()
	{
		SetTimeScale(playSpeed, false);
	}

	public void SetSlowMotion()
	{
		SetTimeScale(playSpeed * SLOW_MOTION_SCALE, false);
	}

	private void Apply()
	{
		Time.timeScale = stopped ? 0f : scale;
	}
}
