/*
 * Registers the subclass's calculation handlers on the unit context once, at the first effect
 * change. The handlers call Sum each time they run, so later enables and disables apply without
 * registering again. Multiply and SumOfBadStatus are helpers the handlers share.
 */
using UnityEngine;

/// <summary>
/// ユニットに付くスキル効果。最初に効果が有効になった時に、ユニットの計算イベントに自分の補正を登録する
/// </summary>
public abstract class UnitSkillEffectComponent : SkillEffectComponent
{
	protected BattleUnitBase unit;
	protected BattleUnitContext unitContext;

	protected override void OnChangeSkillEffect()
	{
		// unitContext serves as the registered flag. Removing all effects does not unregister, and
		// the handlers then sum to zero.
		if (unitContext != null)
		{
			return;
		}
		// Needs a BattleUnitBase on the same object.
		unit = GetComponent<BattleUnitBase>();
		unitContext = unit.unitContext;
		Register(unitContext);
	}

	protected abstract void Register(BattleUnitContext context);

	protected static DamageData Multiply(DamageData damageData, float factor)
	{
		// Truncates and floors at 0, e.g. 99 times 0.5 gives 49, and a negative factor gives 0.
		damageData.damage = Mathf.Max(0, (int)(damageData.damage * factor));
		return damageData;
	}

	/// <summary>状態異常ごとの効果の合計(first はその種類の毒の効果、以後 麻痺、石化、呪い、暗闇、沈黙の順)</summary>
	protected float SumOfBadStatus(UnitSkillEffectProperty first, BadStatus status)
	{
		// Expects six consecutive property values per kind, starting at the poison one, e.g. Curse
		// reads first + 3.
		switch (status)
		{
		case BadStatus.Poison: return Sum(first);
		case BadStatus.Paralysis: return Sum(first + 1);
		case BadStatus.Petrifaction: return Sum(first + 2);
		case BadStatus.Curse: return Sum(first + 3);
		case BadStatus.Blindness: return Sum(first + 4);
		case BadStatus.Silence: return Sum(first + 5);
		default: return 0f;
		}
	}
}
