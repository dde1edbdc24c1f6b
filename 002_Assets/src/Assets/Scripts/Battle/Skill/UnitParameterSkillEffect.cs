/// <summary>攻撃力・守備力を上げるスキル効果</summary>
public class UnitParameterSkillEffect : UnitSkillEffectComponent
{
	protected override void Register(BattleUnitContext context)
	{
		// The attribute is ignored, e.g. attack 200 with a total of 0.25 becomes 250, truncated.
		context.CalculateAttackEffect += (attack, attribute) => (int)(attack * (1f + Sum(UnitSkillEffectProperty.Attack)));
		context.CalculateDefenceEffect += (defence, attribute) => (int)(defence * (1f + Sum(UnitSkillEffectProperty.Defence)));
	}
}
