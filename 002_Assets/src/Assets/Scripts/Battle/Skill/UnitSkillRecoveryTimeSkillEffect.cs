/// <summary>スキルの回復時間を短くするスキル効果</summary>
public class UnitSkillRecoveryTimeSkillEffect : UnitSkillEffectComponent
{
	protected override void Register(BattleUnitContext context)
	{
		// e.g. 10 seconds with a total of 0.2 becomes 8, and a total over 1 floors at 0.
		context.CalculateSkillRecoveryTimeEffect += (time) => UnityEngine.Mathf.Max(0f, time * (1f - Sum(UnitSkillEffectProperty.SkillRecoverySpeed)));
	}
}
