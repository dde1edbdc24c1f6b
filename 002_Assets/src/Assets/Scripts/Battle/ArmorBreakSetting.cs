/*
 * How long the BREAK cut-in shows, and the sound and effect played when armor breaks.
 */
using System;
using UnityEngine;

/// <summary>アーマー崩しの演出設定</summary>
[Serializable]
public class ArmorBreakSetting
{
	public float cutinDisplayTime = 1.5f;	// BREAK カットインの表示時間
	public string breakSeName = "se_armor_break";	// ユニットのアーマーが崩れた時のSE
	public GameObject breakEffect;			// ユニットのアーマーが崩れた時のエフェクト
}
