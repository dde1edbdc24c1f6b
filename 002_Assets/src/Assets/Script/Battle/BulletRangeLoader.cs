/*
 * When enabled, fires a bullet from this range toward the unit's current attack target and copies
 * the attack settings onto the bullet's hit trigger. Without a target, no bullet is fired and no
 * attack motion is reported. The aim's depth is limited relative to the screen plane, and under
 * gravity the launch slope is solved so the arc meets the target.
 */
using UnityEngine;

public class BulletRangeLoader : UnitRange
{
    private const float velocityDirectionAdjustFactor = 0.2f;
    public float speed;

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

    public AttackRangeTrigger.HealBadStatus[]    healBadStatus;

    public float hitStopTime;

    public GameObject hitEffect;

    public GameObject bulletPrefab;

    public BulletRangeTrigger.BulletType bulletType;

	void OnEnable()
	{
        var target = this.unit.unitContext.parameter.attackTarget;

        if (target == null)
        {
            return;
        }

        var child = GameObjectUtility.AddChild(unit.gameObject, bulletPrefab);

		// 負荷軽減のためにパーティクルをAwakeが呼ばれる前に設定する
		if (CommonScene.isEffectEnabled == false)
		{
			CommonScene.reduceParticles(child);
		}

        var childTransform = child.transform;
        childTransform.localPosition = transform.localPosition;
        childTransform.localScale = transform.localScale;
        childTransform.parent = unit.transform.parent;

        // The aim is trimmed in camera space: depth (z) is capped at 0.2 times the on-screen (x,
        // y) length. For example, tv = (10, 0, 5) gives a cap of 2, so z becomes 2.
        var v = target.center - transform.position;
        var c = unit.battleContext.mainCamera.transform;
        var tv = c.InverseTransformDirection(v);
        var tvr = (Vector2)tv;
        var tvm = tvr.magnitude;
        if (tvm * velocityDirectionAdjustFactor < Mathf.Abs(tv.z))
        {
            tv.z = Mathf.Sign(tv.z) * tvm * velocityDirectionAdjustFactor;
        }
        v = c.TransformDirection(tv);
        if (child.rigidbody.useGravity)
        {
            // fixedV is the squared horizontal distance d², abs is d and height is the rise h.
            // With k = g d²/(2 speed²), the slope T (tan of the launch angle) solves k T² − d T +
            // (k + h) = 0, and the minus root picks the flatter arc. Example: g 9.81, speed 10, d
            // 10, h 0 gives k 4.905 and T ≈ 0.82, about 39°. The root needs d² ≥ 4k(k + h).
            var fixedV = v.x * v.x + v.z * v.z;
            var abs = Mathf.Sqrt(fixedV);
            var height = v.y;
            var k = -Physics.gravity.y * fixedV / (2 * speed * speed);
            var vx = (abs - Mathf.Sqrt(fixedV - 4 * k * (k + height))) / (2 * k);
            var fixedV2 = new Vector3(v.x / abs, vx, (v.z / abs));
            child.rigidbody.velocity = fixedV2.normalized * speed;
        }
        else
        {
            child.rigidbody.velocity = v.normalized * speed;
        }

        // The bullet faces the trimmed aim, not the ballistic velocity.
        childTransform.rotation = Quaternion.LookRotation(v);

		child.GetComponent<BattleBullet>().Init(this.unit.battleContext);

		BulletRangeTrigger trigger = child.GetComponentInChildren<BulletRangeTrigger>();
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
        trigger.bulletType = bulletType;

        // When the debug status carries GiveHitInvalid, the hit collider is disabled.
        if (this.unit.unitContext.parameter.DebugStatus.GiveHitInvalid != null)
        {
            trigger.collider2D.enabled = false;
        }

        this.unit.unitContext.NoticeAttackMotion();
	}
}
