/// <summary>
/// バトル全体へのスキル効果。アイテムのドロップ率・回復量とコンボ猶予時間の実行時設定に、効果の合計を足す
/// </summary>
public class BattleSkillEffectComponent : SkillEffectComponent
{
	public BattleContext battleContext;

	/// <summary>
	/// Totals already added to the runtime settings, so each change adds only the difference.
	/// </summary>
	private float _powerItemDrop;
	private float _powerItemRecovery;
	private float _hpItemDrop;
	private float _hpItemRecovery;
	private float _comboLimitTime;

	protected override void OnChangeSkillEffect()
	{
		BattlePageRuntimeSetting rs = battleContext.runtimeSetting;
		rs.powerItemDropProbability += Apply(ref _powerItemDrop, UnitSkillEffectProperty.PowerItemDrop);
		rs.powerItemRecoveryFactor += Apply(ref _powerItemRecovery, UnitSkillEffectProperty.PowerItemRecovery);
		rs.hpItemDropProbability += Apply(ref _hpItemDrop, UnitSkillEffectProperty.HpItemDrop);
		rs.hpItemRecoveryFactor += Apply(ref _hpItemRecovery, UnitSkillEffectProperty.HpItemRecovery);
		// One combo total feeds both the ground and the air limit.
		float combo = Apply(ref _comboLimitTime, UnitSkillEffectProperty.ComboLimitTime);
		rs.comboLimitTimeOnGround += combo;
		rs.comboLimitTimeInAir += combo;
	}

	/// <summary>新しい合計を覚え、前回からの差を返す</summary>
	private float Apply(ref float applied, UnitSkillEffectProperty property)
	{
		// e.g. applied 0.1 and a new sum of 0.25 returns 0.15, so the setting rises by 0.15, not
		// 0.25. Removing every effect then returns -0.25 and restores it.
		float sum = Sum(property);
		float delta = sum - applied;
		applied = sum;
		return delta;
	}
}
