/*
 * Init sets Waiting, and Prepare moves to Watching only from Waiting, so later Prepare calls do
 * nothing. Update enables the skill through skillGenerator once every condition holds. If duration
 * is positive, it disables the skill after that many seconds and rests in Finished, so the skill
 * fires once.
 */
using UnityEngine;

/// <summary>
/// 条件付きスキル。ウェーブが始まってから条件を見張り、全て満たしたらスキルを有効にする。
/// duration があればその秒数の後に無効にする(スキルはバトル中に一度だけ発動する)
/// </summary>
public class SkillActiveComponent : MonoBehaviour
{
	private enum State
	{
		Waiting,
		Watching,
		Active,
		Finished,
	}

	private BattleContext _context;
	private UnitSkillCommand _skill;
	private State _state;
	private float _finishTime;

	public void Init(BattleContext context, UnitSkillCommand skill)
	{
		_context = context;
		_skill = skill;
		_state = State.Waiting;
	}

	/// <summary>ウェーブ開始時に呼ばれる</summary>
	public void Prepare()
	{
		if (_state == State.Waiting)
		{
			_state = State.Watching;
		}
	}

	void Update()
	{
		switch (_state)
		{
		case State.Watching:
			if (!IsSatisfied())
			{
				return;
			}
			_context.skillGenerator.EnableSkill(_skill);
			// Set even when duration is 0, in which case the Active case never disables.
			_finishTime = Time.time + _skill.duration;
			_state = State.Active;
			break;
		case State.Active:
			// A zero or negative duration leaves the skill enabled from here on.
			if (_skill.duration <= 0f || Time.time < _finishTime)
			{
				return;
			}
			_context.skillGenerator.DisableSkill(_skill);
			_state = State.Finished;
			break;
		}
	}

	private bool IsSatisfied()
	{
		// An empty conditionList is satisfied at once, so the skill enables on the first Update
		// after Prepare.
		foreach (UnitSkillCommand.Condition condition in _skill.conditionList)
		{
			if (!IsSatisfied(condition))
			{
				return false;
			}
		}
		return true;
	}

	private bool IsSatisfied(UnitSkillCommand.Condition condition)
	{
		switch (condition.type)
		{
		case UnitSkillCommand.ConditionType.PartyHpRateBelow:
			// Sums current and initial HP over all players, e.g. 300 of 1000 gives 0.3, which
			// passes any value of 0.3 or more.
			int total = 0;
			int hp = 0;
			foreach (BattleUnitBase unit in _context.players)
			{
				total += unit.unitContext.initialParameter.hp;
				hp += unit.unitContext.parameter.hp;
			}
			// A total of 0, as with no players, never passes.
			return total > 0 && (float)hp / total <= condition.value;
		case UnitSkillCommand.ConditionType.ComboCountOver:
			return _context.comboCount >= condition.value;
		case UnitSkillCommand.ConditionType.WaveNumberOver:
			return _context.waveNumber >= condition.value;
		case UnitSkillCommand.ConditionType.FeverTime:
			return _context.isFeverTime;
		// Unknown condition types never pass, which keeps the skill waiting.
		default:
			return false;
		}
	}
}
