/// <summary>与えるダメージを上げるスキル効果</summary>
public class UnitDealDamageSkillEffect : UnitSkillEffectComponent
{
	protected override void Register(BattleUnitContext context)
	{
		// e.g. a total of 0.1 turns 100 damage into 110.
		context.CalculateDealDamageEffect += (damageData, trigger, target) => Multiply(damageData, 1f + Sum(UnitSkillEffectProperty.DealDamage));
	}
}
