/// <summary>与える状態異常の成功率と、受けた状態異常の効果時間を変えるスキル効果</summary>
public class UnitBadStatusProbabilitySkillEffect : UnitSkillEffectComponent
{
	protected override void Register(BattleUnitContext context)
	{
		// Success chance adds the status's total and clamps to 0..1.
		context.CalculateBadStatusProbabilityEffect += (probability, status) =>
			UnityEngine.Mathf.Clamp01(probability + SumOfBadStatus(UnitSkillEffectProperty.PoisonSuccess, status));
		// Time is scaled, e.g. 4 seconds with a total of -0.5 gives 2, and a total of -1 or below
		// gives 0.
		context.CalculateBadStatusEffectiveTimeEffect += (time, status) =>
			UnityEngine.Mathf.Max(0f, time * (1f + SumOfBadStatus(UnitSkillEffectProperty.PoisonEffectiveTime, status)));
	}
}
