/*
 * Holds the HP bar prefabs, the tween time and one colour and icon entry per attribute. The
 * initializers are only defaults, and values saved from the inspector replace them.
 */
using System;
using UnityEngine;

/// <summary>ユニットのHPバーの設定</summary>
[Serializable]
public class HpBarSetting
{
	public GameObject hpBarPrefab;
	public GameObject bossPartHpBarPrefab;
	public float hpTweenTime = 0.5f;
	public HpBarAttributeSetting none = new HpBarAttributeSetting(Color.gray, "icon_attr_none");
	public HpBarAttributeSetting fire = new HpBarAttributeSetting(Color.red, "icon_attr_fire");
	public HpBarAttributeSetting water = new HpBarAttributeSetting(Color.blue, "icon_attr_water");
	public HpBarAttributeSetting wind = new HpBarAttributeSetting(Color.green, "icon_attr_wind");
	public HpBarAttributeSetting light = new HpBarAttributeSetting(Color.yellow, "icon_attr_light");
	/// <summary>
	/// Unity's Color has no named purple, so it is built from half red and half blue.
	/// </summary>
	public HpBarAttributeSetting dark = new HpBarAttributeSetting(new Color(0.5f, 0f, 0.5f), "icon_attr_dark");
}
