/*
 * Units query IsValid, which filters by side, death, single or multi mode and a debug flag. It
 * records each accepted unit so that unit is hit once until Clear or re-enable, then rolls the
 * attacker's miss. Subclasses may override the fixed-damage properties, and OnHitEffect pauses the
 * attacker's animation for hitStopTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 攻撃(回復)の当たり判定。ユニットが範囲に入るとユニット側から IsValid で当たりを問い合わせる。
/// 有効になってから(Clear から)同じユニットには一度しか当たらない
/// </summary>
public class AttackRangeTrigger : UnitRange
{
	/// <summary>当たる相手: 敵側、味方側(回復)、両方</summary>
	public enum TargetType
	{
		Others,
		Ours,
	}

	/// <summary>最初の1体だけに当たるか、範囲内の全員に当たるか</summary>
	public enum DamageType
	{
		Multi,
		Single,
	}

	/// <summary>回復の時に確率で治す状態異常</summary>
	[Serializable]
	public class HealBadStatus
	{
		public BadStatus status;
		[Range(0f, 1f)]
		public float probability;
	}

	[HideInInspector]
	public BattleUnitBase target;		// 狙った相手(いれば Single の当たりはこの相手だけ)
	public TargetType targetType;
	public DamageType damageType;
	public float motionTime;
	public int knockBackAngle;
	public float knockBackForce;
	public float attackFactor = 1f;
	public UnitBattleAttribute attackAttribute;
	public BadStatus badStatus;
	[Range(0f, 1f)]
	public float badStatusProbability;
	public HealBadStatus[] healBadStatus = new HealBadStatus[0];
	public float hitStopTime;			// 当たった時に攻撃側の動きを止める時間
	public GameObject effect;			// 当たった相手に出すエフェクト(EffectLoader付き)

	/// <summary>
	/// Units accepted since the last Clear; OnEnable clears it, so re-enabling the object lets it
	/// hit them again.
	/// </summary>
	private readonly HashSet<BattleUnitBase> _hitUnits = new HashSet<BattleUnitBase>();

	public virtual bool isUsingFixedDamage
	{
		get { return false; }
	}

	public virtual int fixedDamageValue
	{
		get { return 0; }
	}

	protected virtual void OnEnable()
	{
		Clear();
	}

	/// <summary>当たった相手の記録を消す</summary>
	public void Clear()
	{
		_hitUnits.Clear();
	}

	/// <summary>hitUnit に当たるか。当たるならそれを記録する。攻撃側の攻撃ミスもここで判定する</summary>
	public virtual bool IsValid(BattleUnitBase hitUnit)
	{
		if (unit == null || hitUnit == null || hitUnit.unitContext == null || _hitUnits.Contains(hitUnit))
		{
			return false;
		}
		// In Single mode the first accepted unit blocks all others, and with target set only that
		// unit can be the one, so another enemy entering first is refused.
		if (damageType == DamageType.Single && (_hitUnits.Count > 0 || (target != null && target != hitUnit)))
		{
			return false;
		}
		BattleUnitContext hitContext = hitUnit.unitContext;
		switch (targetType)
		{
		case TargetType.Others:
			if (!unit.unitContext.IsOthers(hitUnit)) return false;
			break;
		case TargetType.Ours:
			if (!unit.unitContext.IsOurs(hitUnit)) return false;
			break;
		}
		// Dead units are only hit while in overkill mode.
		if (hitContext.parameter.isDead && !hitContext.parameter.isOverkillMode)
		{
			return false;
		}
		if (hitContext.parameter.DebugStatus.ReceiveHitInvalid != null)
		{
			return false;
		}
		// Recorded before the miss roll, so a unit that was missed cannot be hit by this trigger
		// again until Clear.
		_hitUnits.Add(hitUnit);

		// 攻撃側の攻撃ミス(暗闇など)
		if (targetType != TargetType.Ours && unit.unitContext.IsMissMyHit() && hitContext.IsAllowMissYourHit())
		{
			// Heals never miss. A miss needs both the attacker's IsMissMyHit and the target's
			// IsAllowMissYourHit, and it shows Miss text instead of hitting.
			hitUnit.helper.ShowDamageText(DamageTextType.Miss);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns the first entry listed for status, or null when none is.
	/// </summary>
	public HealBadStatus GetHealBadStatus(BadStatus status)
	{
		foreach (HealBadStatus heal in healBadStatus)
		{
			if (heal.status == status)
			{
				return heal;
			}
		}
		return null;
	}

	/// <summary>当たった時の演出: 攻撃側のヒットストップ</summary>
	public void OnHitEffect()
	{
		// A zero or negative hitStopTime means no hit stop.
		if (hitStopTime <= 0f || unit == null || unit.brain == null)
		{
			return;
		}
		BattleUnitBrainBase brain = unit.brain;
		brain.StopAnime();
		// Two hits close together each schedule a resume, so the earlier one resumes the animation
		// before the later stop time is over.
		Singleton<CoroutineUtility>.Instance.WaitAndExecute(hitStopTime, () =>
		{
			if (brain != null)
			{
				brain.ResumeAnime();
			}
		});
	}
}
