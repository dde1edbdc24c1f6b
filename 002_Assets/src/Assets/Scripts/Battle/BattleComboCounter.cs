/*
 * Keeps the shown combo count in step with the units. It subscribes to each counted unit's combo
 * changes when the unit is added, unsubscribes when it dies or escapes, and recounts then and on
 * each new wave or continue. Init must run before units are added, since only units added
 * afterwards are subscribed.
 */
using UnityEngine;

/// <summary>
/// 画面のコンボ数。相手側ユニットが受けているコンボの最大値を BattleContext.comboCount
/// (Pvpの敵側カウンターは comboCountEnemy)に反映して通知する
/// </summary>
public class BattleComboCounter : MonoBehaviour
{
	private BattleContext _context;
	private bool _isEnemyCounter;

	public void Init(BattleContext context, bool isEnemyCounter = false)
	{
		_context = context;
		_isEnemyCounter = isEnemyCounter;
		_context.OnAddUnit += OnAddUnit;
		_context.OnDieUnit += OnRemoveUnit;
		_context.OnEscapeUnit += OnRemoveUnit;
		_context.OnInitWave += UpdateCount;
		_context.OnContinue += UpdateCount;
	}

	private bool IsCountTarget(BattleUnitBase unit)
	{
		UnitType type = unit.unitContext.parameter.type;
		// The enemy counter watches player units, and the normal counter watches every other type.
		return _isEnemyCounter ? type == UnitType.Player : type != UnitType.Player;
	}

	private void OnAddUnit(BattleUnitBase unit)
	{
		if (!IsCountTarget(unit))
		{
			return;
		}
		unit.unitContext.OnChangeComboCount += OnChangeComboCount;
	}

	private void OnRemoveUnit(BattleUnitBase unit)
	{
		if (!IsCountTarget(unit))
		{
			return;
		}
		unit.unitContext.OnChangeComboCount -= OnChangeComboCount;
		UpdateCount();
	}

	private void OnChangeComboCount(BattleUnitBase unit)
	{
		UpdateCount();
	}

	private void UpdateCount()
	{
		int count = 0;
		foreach (BattleUnitBase unit in _isEnemyCounter ? _context.players : _context.enemies)
		{
			count = Mathf.Max(count, unit.unitContext.parameter.combo);
		}

		// The context is notified only when the maximum really changes, for example from 3 to 5
		// but not from 5 to 5.
		if (_isEnemyCounter)
		{
			if (count == _context.comboCountEnemy)
			{
				return;
			}
			_context.comboCountEnemy = count;
			_context.NoticeChangeComboCountEnemy();
		}
		else
		{
			if (count == _context.comboCount)
			{
				return;
			}
			_context.comboCount = count;
			_context.NoticeChangeComboCount();
		}
	}
}
