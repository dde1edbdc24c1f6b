/*
 * Serializable thumbnail parts per attribute. fullPowerEffect is NonSerialized, so it is never
 * saved with the asset.
 */
using System;
using UnityEngine;

/// <summary>
/// サムネイルの属性別表示(アイコンと必殺ゲージ満タン時のエフェクト)
/// </summary>
[Serializable]
public class AttributeUI
{
	public GameObject icon;
	public GameObject fullPowerEffectPrefab;
	public GameObject skillStaterEffectPrefab;
	[NonSerialized]
	public GameObject fullPowerEffect;
}
