/// <summary>スキル・奥義で与えるダメージを上げるスキル効果</summary>
public class UnitAttackTypeAttackSkillEffect : UnitSkillEffectComponent
{
	protected override void Register(BattleUnitContext context)
	{
		// Sum is read on every damage calculation, so effects enabled later apply without
		// registering again.
		context.CalculateDealDamageEffect += (damageData, trigger, target) =>
		{
			switch (context.parameter.attackType)
			{
			case BattleUnitRuntimeParameter.AttackType.Skill:
				// e.g. a sum of 0.2 multiplies skill damage by 1.2, while other attack types pass
				// unchanged.
				return Multiply(damageData, 1f + Sum(UnitSkillEffectProperty.SkillAttack));
			case BattleUnitRuntimeParameter.AttackType.UltraSkill:
				return Multiply(damageData, 1f + Sum(UnitSkillEffectProperty.UltraSkillAttack));
			default:
				return damageData;
			}
		};
	}
}
