/*
 * One damage text type's colour, icon name, font scale and sound effect name.
 */
using System;
using UnityEngine;

/// <summary>ダメージテキストの種類(DamageTextType)ごとの表示と音</summary>
[Serializable]
public class DamageTypeSetting
{
	public Color color = Color.white;
	public string iconName = "";
	public float fontScale = 1f;
	public string seName = "";
}
