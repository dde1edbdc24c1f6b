/*
 * Init hides the object and hooks OnFinishWaveInterval to hide it again. Show activates it, writes
 * the wave as n/total and plays the animation, and OnClick forwards taps to OnClickHandler.
 */
using System;
using UnityEngine;

/// <summary>
/// ウェーブ間の表示。ウェーブクリア後に表示され、タップで OnClickHandler を呼ぶ。
/// 次のウェーブが始まる(ウェーブ間が終わる)と消える
/// </summary>
public class WaveInterval : MonoBehaviour
{
	public UILabel waveLabel;		// 次のウェーブ数(n/全体)
	public Animation showAnimation;

	public event Action OnClickHandler;

	private BattleContext _context;

	public void Init(BattleContext context)
	{
		_context = context;
		_context.OnFinishWaveInterval += Hide;
		gameObject.SetActive(false);
	}

	public void Show(int waveNumber)
	{
		gameObject.SetActive(true);
		if (waveLabel != null)
		{
			// Shown one higher, e.g. waveNumber 1 with three waves reads 2/3.
			waveLabel.text = string.Format("{0}/{1}", waveNumber + 1, _context.startData.waveCount);
		}
		if (showAnimation != null)
		{
			showAnimation.Play();
		}
	}

	void OnClick()
	{
		if (OnClickHandler != null)
		{
			OnClickHandler();
		}
	}

	void Hide()
	{
		gameObject.SetActive(false);
	}
}
