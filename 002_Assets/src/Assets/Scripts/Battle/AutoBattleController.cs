/*
 * Update acts at most once per interval. Init, OnEnable and OnDisable each push the enabled state
 * to the context, but only for the player side. Init enables the component only for PvP.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 自動戦闘。有効な間、担当する側(isPlayer: 味方、そうでなければPvpの敵)のユニットに
/// 必殺技ゲージが満ちれば奥義を、スキル回数があればスキルを使わせる。
/// 味方側の有効・無効は BattleContext.autoBattleEnabled に反映する
/// </summary>
public class AutoBattleController : MonoBehaviour
{
	public bool isPlayer = true;
	public float interval = 1f;		// 判断の間隔(秒)

	private BattleContext _context;
	private bool _isPvp;
	private float _nextTime;
	private readonly List<BattleUnitBase> _units = new List<BattleUnitBase>();

	public void Init(BattleContext context, BattleUI ui, bool isPvp)
	{
		_context = context;
		_isPvp = isPvp;
		// Pvpはお互いに自動で戦う
		enabled = isPvp;
		OnChangeEnabled();
	}

	void OnEnable()
	{
		_nextTime = Time.time + interval;
		OnChangeEnabled();
	}

	void OnDisable()
	{
		OnChangeEnabled();
	}

	private void OnChangeEnabled()
	{
		if (_context == null || !isPlayer)
		{
			return;
		}
		_context.autoBattleEnabled = enabled;
	}

	void Update()
	{
		if (_context == null || Time.time < _nextTime)
		{
			return;
		}
		_nextTime = Time.time + interval;
		// The enemy side acts only in PvP, and neither side acts while the battle is in the other
		// world.
		if (_context.inAnotherWorld || (!isPlayer && !_isPvp))
		{
			return;
		}

		// The side's units are copied into a reused list first, so the loop walks a snapshot and
		// not the context's list.
		_units.Clear();
		_units.AddRange(isPlayer ? _context.players : _context.enemies);
		foreach (BattleUnitBase u in _units)
		{
			BattleUnit unit = u as BattleUnit;
			if (unit == null || unit.brain.mode != BattleUnitMode.Normal)
			{
				continue;
			}
			// A ready ultra skill takes the unit's turn; a normal skill is tried only when the
			// ultra skill is not ready.
			if (unit.CanInvokeUltraSkill())
			{
				unit.InvokeUltraSkill();
				continue;
			}
			BattleUnitRuntimeParameter parameter = unit.unitContext.parameter;
			if (parameter.skillCount > 0 || parameter.isInfinitySkillCount)
			{
				unit.InvokeSkill();
			}
		}
	}
}
