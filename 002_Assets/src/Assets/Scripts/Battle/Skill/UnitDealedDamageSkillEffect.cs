/// <summary>受けるダメージを減らすスキル効果</summary>
public class UnitDealedDamageSkillEffect : UnitSkillEffectComponent
{
	protected override void Register(BattleUnitContext context)
	{
		// A total of 1 or more brings the damage to 0, since Multiply floors at zero.
		context.CalculateDealedDamageEffect += (damageData, trigger) => Multiply(damageData, 1f - Sum(UnitSkillEffectProperty.DealedDamage));
	}
}
