/*
 * Plain serializable data. SkillEffectComponent reads only property and value from it, adding up
 * value per property.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// スキルの効果ひとつ。property の値を value(割合、0.1 で 10%)だけ変える。
/// 〜Limits は対象ユニットの条件(null なら制限なし)
/// </summary>
[Serializable]
public class UnitSkillEffect
{
	public UnitSkillType type;
	public UnitSkillTargetType targetType;
	public UnitSkillEffectProperty property;
	public float value;
	public List<UnitBattleAttribute> attributeLimits;
	public List<UnitBattleType> battleTypeLimits;
	public List<MoveType> moveTypeLimits;
	public List<JobType> jobLimits;
	public List<int> fieldLimits;
	public List<int> rarityLimits;
}
