/*
 * Units on the owner's side that enter are recorded and marked with this barrier. Protect is added
 * to their damage-taken calculation and DropBonusItem to their damage-dealt calculation. Leaving
 * the trigger or disabling the barrier undoes all of this through Release, which keeps the set and
 * the handlers in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バリアの範囲。中にいる味方は protectionAttribute(None なら全て)の攻撃から受けるダメージが
/// protectionFactor だけ減り、その味方の攻撃は dropItemBonuses の確率で相手に回復アイテムを落とさせる
/// </summary>
public class BarrierRangeTrigger : UnitRange
{
	[Serializable]
	public class DropItemBonus
	{
		public RecoveryItemRangeTrigger.RecoveryItemType itemType;
		[Range(0f, 1f)]
		public float probability;
	}

	[HideInInspector]
	public float protectionFactor;
	[HideInInspector]
	public UnitBattleAttribute protectionAttribute;
	[HideInInspector]
	public DropItemBonus[] dropItemBonuses = new DropItemBonus[0];

	private readonly HashSet<BattleUnitBase> _protectedUnits = new HashSet<BattleUnitBase>();

	void OnTriggerEnter2D(Collider2D other)
	{
		BattleUnitBase target = other.GetComponent<BattleUnitBase>();
		if (unit == null || target == null || target.unitContext == null || !unit.unitContext.IsOurs(target))
		{
			return;
		}
		// A unit already marked with a barrier, or already in this set, is skipped, so handlers
		// are not added twice here.
		if (target.unitContext.parameter.barrier != null || !_protectedUnits.Add(target))
		{
			return;
		}
		BattleUnitContext c = target.unitContext;
		c.parameter.barrier = this;
		c.CalculateDealedDamageEffect += Protect;
		c.CalculateDealDamageEffect += DropBonusItem;
		c.NoticeStartInBarrier();
	}

	void OnTriggerExit2D(Collider2D other)
	{
		Release(other.GetComponent<BattleUnitBase>());
	}

	void OnDisable()
	{
		// The set is copied because Release removes from it during the loop.
		foreach (BattleUnitBase target in new List<BattleUnitBase>(_protectedUnits))
		{
			Release(target);
		}
	}

	private void Release(BattleUnitBase target)
	{
		// Only units this barrier took are released, so a refused unit leaving changes nothing.
		if (target == null || !_protectedUnits.Remove(target))
		{
			return;
		}
		BattleUnitContext c = target.unitContext;
		// The mark is cleared only if it still points to this barrier.
		if (c.parameter.barrier == this)
		{
			c.parameter.barrier = null;
		}
		c.CalculateDealedDamageEffect -= Protect;
		c.CalculateDealDamageEffect -= DropBonusItem;
		c.NoticeFinishInBarrier();
	}

	private DamageData Protect(DamageData damageData, AttackRangeTrigger trigger)
	{
		// A specific protectionAttribute lets other attributes pass unchanged, while None protects
		// against every attack.
		if (protectionAttribute != UnitBattleAttribute.None && trigger.attackAttribute != protectionAttribute)
		{
			return damageData;
		}
		// Truncated, e.g. 101 damage with factor 0.5 gives 50.5, then 50.
		damageData.damage = (int)(damageData.damage * (1f - protectionFactor));
		damageData.textType = DamageTextType.Protect;
		return damageData;
	}

	private DamageData DropBonusItem(DamageData damageData, AttackRangeTrigger trigger, BattleUnitBase target)
	{
		// Counts go on the damaged target's parameter, and each bonus is rolled on its own, so one
		// hit can add several items.
		BattleUnitRuntimeParameter p = target.unitContext.parameter;
		foreach (DropItemBonus bonus in dropItemBonuses)
		{
			if (!RandomUtility.IsHitPercent(bonus.probability))
			{
				continue;
			}
			switch (bonus.itemType)
			{
			case RecoveryItemRangeTrigger.RecoveryItemType.Power: p.powerRecoveryItemCount++; break;
			case RecoveryItemRangeTrigger.RecoveryItemType.Hp: p.hpRecoveryItemCount++; break;
			case RecoveryItemRangeTrigger.RecoveryItemType.Fever: p.feverTimeItemCount++; break;
			}
		}
		return damageData;
	}
}
