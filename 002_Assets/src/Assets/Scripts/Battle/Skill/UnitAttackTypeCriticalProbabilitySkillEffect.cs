/// <summary>スキル・奥義のクリティカル率を上げるスキル効果</summary>
public class UnitAttackTypeCriticalProbabilitySkillEffect : UnitSkillEffectComponent
{
	protected override void Register(BattleUnitContext context)
	{
		// Adds the property total for the current attack type and clamps to 0..1, e.g. 0.9 plus
		// 0.3 gives 1.
		context.CalculateCriticalProbabilityEffect += (probability) =>
		{
			switch (context.parameter.attackType)
			{
			case BattleUnitRuntimeParameter.AttackType.Skill:
				return UnityEngine.Mathf.Clamp01(probability + Sum(UnitSkillEffectProperty.SkillCritical));
			case BattleUnitRuntimeParameter.AttackType.UltraSkill:
				return UnityEngine.Mathf.Clamp01(probability + Sum(UnitSkillEffectProperty.UltraSkillCritical));
			default:
				// Other attack types keep the incoming probability.
				return probability;
			}
		};
	}
}
