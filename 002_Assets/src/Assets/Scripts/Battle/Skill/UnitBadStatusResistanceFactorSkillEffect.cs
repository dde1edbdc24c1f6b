/// <summary>状態異常を防ぎやすくするスキル効果</summary>
public class UnitBadStatusResistanceFactorSkillEffect : UnitSkillEffectComponent
{
	protected override void Register(BattleUnitContext context)
	{
		// Adds the status's avoidance total, clamped to 0..1, and other statuses add 0.
		context.CalculateBadStatusResistanceFactorEffect += (resistance, status) =>
			UnityEngine.Mathf.Clamp01(resistance + SumOfBadStatus(UnitSkillEffectProperty.PoisonAvoidance, status));
	}
}
