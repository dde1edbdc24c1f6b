/*
 * Keeps a list of active UnitSkillEffects. Each enable or disable calls OnChangeSkillEffect so
 * subclasses can react, and Sum adds up value over the effects with a given property.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スキル効果を受けるコンポーネント。有効なスキル効果を覚えておき、効果の種類ごとの合計を返す
/// </summary>
public abstract class SkillEffectComponent : MonoBehaviour
{
	private readonly List<UnitSkillEffect> _effects = new List<UnitSkillEffect>();

	public void EnableSkillEffect(UnitSkillEffect effect)
	{
		// Duplicates are kept, so enabling the same effect twice counts it twice.
		_effects.Add(effect);
		OnChangeSkillEffect();
	}

	public void DisableSkillEffect(UnitSkillEffect effect)
	{
		// List.Remove drops one occurrence only.
		_effects.Remove(effect);
		OnChangeSkillEffect();
	}

	protected float Sum(UnitSkillEffectProperty property)
	{
		float sum = 0f;
		foreach (UnitSkillEffect effect in _effects)
		{
			if (effect.property == property)
			{
				sum += effect.value;
			}
		}
		return sum;
	}

	protected virtual void OnChangeSkillEffect()
	{
	}
}
