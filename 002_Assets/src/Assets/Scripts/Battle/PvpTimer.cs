/*
 * Init must run first. It resets the shared timeRemaining, hooks wave start and finish to start
 * and stop the count, and shows the time. While running, Update counts down and, on reaching zero,
 * stops and calls NoticeStopPvpBattle once.
 */
using UnityEngine;

/// <summary>
/// Pvpの制限時間。ウェーブ開始から数え、残り時間を画面に出し、時間切れで自動戦闘を止めて判定に移る
/// </summary>
public class PvpTimer : MonoBehaviour
{
	public float limitTime = 90f;
	public float warningTime = 10f;	// 残りがこれ以下で点滅させる

	private BattleContext _context;
	private bool _running;

	public void Init(BattleContext context)
	{
		_context = context;
		_context.timeRemaining = limitTime;
		_context.OnStartWave += OnStartWave;
		_context.OnFinishWave += OnFinishWave;
		ShowTime();
	}

	void OnStartWave()
	{
		_running = true;
	}

	void OnFinishWave(bool isWin)
	{
		_running = false;
	}

	void Update()
	{
		if (!_running || _context.inAnotherWorld)
		{
			return;
		}
		// Clamped at zero so the label never shows a negative time.
		_context.timeRemaining = Mathf.Max(0f, _context.timeRemaining - Time.deltaTime);
		ShowTime();
		if (_context.timeRemaining > 0f)
		{
			return;
		}
		_running = false;
		_context.NoticeStopPvpBattle();
	}

	private void ShowTime()
	{
		BattleUI ui = _context.ui;
		// Rounded up, so 0.2 seconds left still shows 1, and 0 appears only at the end.
		string text = Mathf.CeilToInt(_context.timeRemaining).ToString();
		ui.timerLabel.text = text;
		ui.timerBackLabel.text = text;
		// The isPlaying check keeps each frame from restarting the warning animation.
		if (_context.timeRemaining <= warningTime && ui.timerAnimation != null && !ui.timerAnimation.isPlaying)
		{
			ui.timerAnimation.Play();
		}
	}
}
