/*
 * Gives each damage text type its colour, icon, font scale and sound, indexed by type. The static
 * table and the instance table both start from DefaultTypeSettings, and each call builds new
 * objects.
 */
using System;
using UnityEngine;

/// <summary>ダメージテキストの設定</summary>
[Serializable]
public class DamageTextSetting
{
	/// <summary>DamageTextType ごとの設定(BattlePageSetting.InitStatics が typeSettings を入れる)</summary>
	public static DamageTypeSetting[] damageTypeSettings = DefaultTypeSettings();

	public GameObject damageTextPrefab;
	public float padding = 0.2f;
	public DamageTypeSetting[] typeSettings = DefaultTypeSettings();

	static DamageTypeSetting[] DefaultTypeSettings()
	{
		// Normal, Heal, Protect, UpDamage, DownDamage, Critical, Poison, Curse, Miss
		Color[] colors = { Color.white, Color.green, Color.gray, new Color(1f, 0.5f, 0f), Color.gray, Color.yellow, new Color(0.6f, 0f, 0.8f), new Color(0.4f, 0f, 0.4f), Color.white };
		string[] icons = { "", "", "icon_protect", "icon_weak", "icon_resist", "icon_critical", "", "", "icon_miss" };
		string[] ses = { "se_hit", "se_heal", "se_guard", "se_hit_weak", "se_hit", "se_hit_critical", "se_poison", "se_curse", "se_miss" };
		// The four arrays must keep the same nine-entry type order, and the size is taken from
		// colors. Index 5, Critical, is drawn at 1.5 scale.
		var settings = new DamageTypeSetting[colors.Length];
		for (int i = 0; i < settings.Length; i++)
		{
			settings[i] = new DamageTypeSetting { color = colors[i], iconName = icons[i], fontScale = i == 5 ? 1.5f : 1f, seName = ses[i] };
		}
		return settings;
	}
}
