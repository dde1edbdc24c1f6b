/// <summary>
/// バトル中に変わる設定値。バトル開始とログのリセットで BattleContext.ResetRuntimeSetting が設定値から作り直す
/// </summary>
public class BattlePageRuntimeSetting
{
	/// <summary>
	/// The probabilities are chances from 0 to 1, and the recovery factors are shares.
	/// </summary>
	public float powerItemDropProbability;
	public float powerItemRecoveryFactor;
	public float allPowerItemDropProbability;
	public float hpItemDropProbability;
	public float hpItemRecoveryFactor;
	public float feverTimeProbability;
	/// <summary>
	/// Combo grace times, one for units on the ground and one for units in the air.
	/// </summary>
	public float comboLimitTimeOnGround;
	public float comboLimitTimeInAir;
}
