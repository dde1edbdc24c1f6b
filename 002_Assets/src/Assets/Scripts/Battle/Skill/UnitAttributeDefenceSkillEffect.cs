/// <summary>属性攻撃に対する守備力を上げるスキル効果</summary>
public class UnitAttributeDefenceSkillEffect : UnitSkillEffectComponent
{
	protected override void Register(BattleUnitContext context)
	{
		context.CalculateDefenceEffect += (defence, attribute) =>
		{
			if (attribute == UnitBattleAttribute.None)
			{
				return defence;
			}
			// Uses the same offset from FireDefence, truncated, e.g. defence 10 with sum 0.15
			// gives 11.5, then 11.
			return (int)(defence * (1f + Sum(UnitSkillEffectProperty.FireDefence + ((int)attribute - (int)UnitBattleAttribute.Fire))));
		};
	}
}
