/*
 * Spawns a timed barrier effect beside the unit when this range is enabled, and hands the
 * barrier's trigger the protection settings. The clone is kept until its AutoDestoryDuration
 * raises OnDestoryObject, which blocks a second barrier while one is up.
 */
using UnityEngine;

public class BarrierRangeLoader : UnitRange {

    public float duration;

    [Range(0.0f, 1.0f)]
    public float protectionFactor;

    public UnitBattleAttribute    protectionAttribute;

    public BarrierRangeTrigger.DropItemBonus[]    dropItemBonuses;

    public GameObject    effect;

    /// <summary>
    /// Live barrier clone; while it is non-null, OnEnable does nothing.
    /// </summary>
    private GameObject    _clone;

    void OnEnable() {
        // すでに展開済みのときは無視する
        if ( _clone != null ) return;

        // バリアを展開する
        _clone = GameObjectUtility.AddChild(unit.gameObject, effect);

        if (CommonScene.isEffectEnabled == false)
        {
            CommonScene.reduceParticles(_clone);
        }

        Transform t = _clone.transform;
        t.localPosition = transform.localPosition;
        t.localScale = transform.localScale;
        t.rotation = Quaternion.identity;
        // Position, scale and rotation are set while the clone is still the unit's child.
        // Assigning the parent keeps world placement, so the barrier stays where it appeared
        // instead of following the unit.
        t.parent = unit.transform.parent;

        // 制限時間を付加する
        AutoDestoryDuration autoDestroy = _clone.AddComponent<AutoDestoryDuration>();
        autoDestroy.duration = this.duration;
        autoDestroy.OnDestoryObject += OnDestroyBarrier;

        // レンジトリガーの属性を合わせる
        BarrierRangeTrigger trigger = _clone.GetComponentInChildren<BarrierRangeTrigger>();
        trigger.protectionFactor = this.protectionFactor;
        trigger.protectionAttribute = this.protectionAttribute;
        trigger.dropItemBonuses = this.dropItemBonuses;
        trigger.unit = this.unit;
    }

    /// <summary>
    /// Disables the barrier's collider so it stops protecting while the effect finishes, and clears
    /// _clone so the next OnEnable can deploy again.
    /// </summary>
    void OnDestroyBarrier() {
        if ( _clone == null ) {
            return;
        }

        Collider2D trigger = _clone.GetComponentInChildren<Collider2D>();
        if ( trigger != null ) {
            trigger.enabled = false;
        }

        _clone = null;
    }
}
