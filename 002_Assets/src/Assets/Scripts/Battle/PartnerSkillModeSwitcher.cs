/*
 * Every skillIntervalTime seconds, rolls invokeSkillProbability and switches the unit's brain to
 * Skill mode, but only while the unit is alive and in Normal mode, enemies remain and
 * inAnotherWorld is false.
 */
using UnityEngine;

/// <summary>
/// 合流バトルのフレンドユニット用。一定間隔ごとに確率でスキルモードへ切り替え、プレイヤーの操作なしにスキルを使わせる
/// </summary>
public class PartnerSkillModeSwitcher : MonoBehaviour
{
	public float skillIntervalTime = 5f;
	[Range(0f, 1f)]
	public float invokeSkillProbability = 0.5f;

	private BattleUnit _unit;
	private float _nextTime;

	void Start()
	{
		_unit = GetComponent<BattleUnit>();
		_nextTime = Time.time + skillIntervalTime;
	}

	void Update()
	{
		if (_unit == null || Time.time < _nextTime)
		{
			return;
		}
		// The next check is scheduled before the guards, so a skipped or failed roll still waits a
		// full interval.
		_nextTime = Time.time + skillIntervalTime;

		BattleContext context = _unit.battleContext;
		if (context == null || context.inAnotherWorld || context.enemies.Count == 0)
		{
			return;
		}
		if (_unit.unitContext.parameter.isDead || _unit.brain.mode != BattleUnitMode.Normal)
		{
			return;
		}
		if (!RandomUtility.IsHitPercent(invokeSkillProbability))
		{
			return;
		}
		_unit.brain.SwitchMode(BattleUnitMode.Skill);
	}
}
