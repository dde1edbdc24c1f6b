/*
 * Serializable colour and icon sprite name; the two-argument constructor lets HpBarSetting give
 * each attribute its own default.
 */
using System;
using UnityEngine;

/// <summary>属性ごとのHPバーの色とアイコン</summary>
[Serializable]
public class HpBarAttributeSetting
{
	public Color color = Color.white;
	public string iconSpriteName = "";

	public HpBarAttributeSetting()
	{
	}

	public HpBarAttributeSetting(Color color, string iconSpriteName)
	{
		this.color = color;
		this.iconSpriteName = iconSpriteName;
	}
}
