/// <summary>属性攻撃の攻撃力を上げるスキル効果</summary>
public class UnitAttributeAttackSkillEffect : UnitSkillEffectComponent
{
	protected override void Register(BattleUnitContext context)
	{
		context.CalculateAttackEffect += (attack, attribute) =>
		{
			if (attribute == UnitBattleAttribute.None)
			{
				return attack;
			}
			// An attribute n steps after Fire reads FireAttack + n, so both enums must keep the
			// same order.
			return (int)(attack * (1f + Sum(UnitSkillEffectProperty.FireAttack + ((int)attribute - (int)UnitBattleAttribute.Fire))));
		};
	}
}
