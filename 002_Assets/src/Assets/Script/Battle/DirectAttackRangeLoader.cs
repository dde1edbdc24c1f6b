/*
 * When enabled, spawns an attack range prefab at the unit's current attack target and places it
 * from this range's offset. It attaches an auto-destroy component matching the effect type and
 * copies the attack settings onto the prefab's trigger. Without a target, nothing is spawned and
 * no attack motion is reported.
 */
using UnityEngine;

public class DirectAttackRangeLoader : UnitRange {

	public DirectAttackType directAttackType;

	public EffectType effectType;

	public AttackRangeTrigger.TargetType targetType;

	public AttackRangeTrigger.DamageType damageType;

	public float motionTime;
	
	public int knockBackAngle;
	
	public float knockBackForce;

	public float attackFactor;

	public UnitBattleAttribute attackAttribute;

	public BadStatus badStatus;
	
	[Range(0.0f, 1.0f)]
	public float badStatusProbability;

	public AttackRangeTrigger.HealBadStatus[]	healBadStatus;

	public float hitStopTime;

	public GameObject hitEffect;

	public GameObject rangePrefab;

	public enum DirectAttackType {
		MustHit,
		Ground,
	}

	public enum EffectType {
		Particle,
		Animation,
	}

	void OnEnable()
	{
		BattleUnitBase target = this.unit.unitContext.parameter.attackTarget;
		if (target == null)
		{
			return;
		}

		GameObject child = GameObjectUtility.AddChild(target.gameObject, rangePrefab);

		// 負荷軽減のためにパーティクルをAwakeが呼ばれる前に設定する
		if (CommonScene.isEffectEnabled == false)
		{
			CommonScene.reduceParticles(child);
		}

        var childTransform = child.transform;
        var position = transform.localPosition;

        // The offset is this range's local position shifted by the target's box collider center,
        // applied while the child is under the target. For example, (1, 2, 0) with center (0, 0.5)
        // gives (1, 2.5, 0).
        position = position + (Vector3)target.boxCollider2D.center;
        childTransform.localPosition = position;
        var scale = transform.localScale;
        scale.x *= -1;
        childTransform.localScale = scale;
        childTransform.rotation = transform.localRotation;
        // Reparenting keeps world placement, so the range no longer follows the target.
        childTransform.parent = target.parent;

		// Ground attacks are then dropped to y 0 in the new parent's space.
		if (directAttackType == DirectAttackType.Ground) {
			position = childTransform.localPosition;
			position.y = 0;
			childTransform.localPosition = position;
		}

		if (effectType == EffectType.Particle) {
			child.AddComponent<AutoDestoryParticle>();
		} else {
			child.AddComponent<AutoDestoryAnimation>();
		}

		DirectAttackRangeTrigger trigger = child.GetComponentInChildren<DirectAttackRangeTrigger>();
        trigger.target = target;
		trigger.targetType = targetType;
		trigger.damageType = damageType;
		trigger.motionTime = motionTime;
		trigger.knockBackAngle = knockBackAngle;
		trigger.knockBackForce = knockBackForce;
		trigger.attackFactor = attackFactor;
		trigger.attackAttribute = attackAttribute;
		trigger.badStatus = badStatus;
		trigger.healBadStatus = healBadStatus;
		trigger.badStatusProbability = badStatusProbability;
		trigger.hitStopTime = hitStopTime;
		trigger.effect = hitEffect;
		trigger.unit = this.unit;

        // When the debug status carries GiveHitInvalid, the hit collider is disabled.
        if (this.unit.unitContext.parameter.DebugStatus.GiveHitInvalid != null)
        {
            trigger.collider2D.enabled = false;
        }

        this.unit.unitContext.NoticeAttackMotion();
	}
}
