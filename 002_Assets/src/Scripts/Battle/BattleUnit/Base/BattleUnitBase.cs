/*
 * Abstract base for anything on the battlefield that can be hit. InitUnit must run before use: it
 * fills the non-serialized fields, builds the unit's BattleUnitContext, finds or adds the helper,
 * voice, effect and item components, and ties the context's events to them. Entering trigger
 * colliders are routed to the abstract OnDamage or OnHeal, or to the overridable OnRecoveryItem.
 * When the context raises OnDestroy, the unit leaves its brain and then the battle.
 * SetSpriteMaterial and UnsetSpriteMaterial swap every child sprite's material and put the saved
 * originals back.
 */
using UnityEngine;

// A body on the battlefield that can be hit: a character (BattleUnit) or a part of the giant boss (BattleBossPart).
public abstract class BattleUnitBase : MonoBehaviour
{
    // Set up by Init, not by the prefab.
    [System.NonSerialized] public BattleContext battleContext;
    [System.NonSerialized] public BattleUnitContext unitContext;
    [System.NonSerialized] public BattleUnitBrainBase brain;
    [System.NonSerialized] public BattleUnitHelper helper;
    [System.NonSerialized] public UnitEffect effect;
    [System.NonSerialized] public UnitComponent component;
    [System.NonSerialized] public UnitVoice voice;

    /// <summary>
    /// Added by InitUnit; used only by IncrementCombo.
    /// </summary>
    ComboCounter _comboCounter;
    BoxCollider2D _boxCollider2D;
    /// <summary>
    /// Parallel arrays: _materials[i] is the original material of _sprites[i]. A null _sprites
    /// means no material is swapped.
    /// </summary>
    SpriteRenderer[] _sprites;
    Material[] _materials;

    /// <summary>
    /// The same object as voice, under another name.
    /// </summary>
    public UnitVoice sound { get { return voice; } }

    public BoxCollider2D boxCollider2D
    {
        get
        {
            if (_boxCollider2D == null) {
                // Cached once found; if the collider is not a BoxCollider2D, the cast gives null
                // and the lookup repeats on every call.
                _boxCollider2D = collider2D as BoxCollider2D;
            }
            return _boxCollider2D;
        }
    }

    // The centre of the body, in world space.
    public Vector3 center { get { return transform.TransformPoint(boxCollider2D.center); } }

    // The bottom of the body.
    public float height { get { return center.y - boxCollider2D.size.y / 2f; } }

    public Vector3 playAreaPosition
    {
        // Example: with an unrotated, unscaled play area at world (10,0,0), a unit at (12,1,0)
        // reads (2,1,0); the setter does the reverse.
        get { return battleContext.playArea.transform.InverseTransformPoint(transform.position); }
        set { transform.position = battleContext.playArea.transform.TransformPoint(value); }
    }

    // Where the effects that stand beside the unit are put.
    public virtual Transform parent { get { return transform.parent; } }

    /// <summary>
    /// false here; a subclass can override it.
    /// </summary>
    public virtual bool IsBossPart { get { return false; } }

    public float skillDamageFactor
    {
        get
        {
            // Skill and ultra skill attacks use their own factor; every other attack type uses 1,
            // so its damage is not scaled.
            switch (unitContext.parameter.attackType) {
            case BattleUnitRuntimeParameter.AttackType.Skill:
                return unitContext.parameter.skillDamageFactor;
            case BattleUnitRuntimeParameter.AttackType.UltraSkill:
                return unitContext.parameter.ultraSkillDamageFactor;
            default:
                return 1f;
            }
        }
    }

    // Makes the context and the components every unit has; the unit joins the battle.
    protected void InitUnit(UnitType type, BattleUnitParameter initialParameter, BattleUnitRuntimeParameter parameter, BattleContext context, BattleUnitBrainBase brain)
    {
        battleContext = context;
        this.brain = brain;
        unitContext = new BattleUnitContext();
        unitContext.battleContext = context;
        unitContext.unit = this;
        unitContext.initialParameter = initialParameter;
        unitContext.parameter = parameter;
        // Example: skillCount 3 with skillUpCount 2 gives a maximum of 5; it is set before
        // ResetParameter runs.
        unitContext.SkillCountMax = initialParameter.skillCount + initialParameter.skillUpCount;
        unitContext.ResetParameter();
        // The context's destruction drives the removal in OnDestroyUnit.
        unitContext.OnDestroy += OnDestroyUnit;

        helper = GetComponent<BattleUnitHelper>();
        // The helper is looked for only on this object, while voice, effect and component are
        // searched in children too; each is added here only if it is not found.
        if (helper == null) helper = gameObject.AddComponent<BattleUnitHelper>();
        voice = GetComponentInChildren<UnitVoice>();
        if (voice == null) voice = gameObject.AddComponent<UnitVoice>();
        // Always added anew, unlike the components that are reused.
        _comboCounter = gameObject.AddComponent<ComboCounter>();
        _comboCounter.Init(this);
        effect = GetComponentInChildren<UnitEffect>();
        if (effect == null) effect = gameObject.AddComponent<UnitEffect>();
        effect.Init(this);
        component = GetComponentInChildren<UnitComponent>();
        if (component == null) component = gameObject.AddComponent<UnitComponent>();
        component.Init(this);
        // Items drop while the unit takes part in the battle.
        unitContext.OnFinishInactive += component.EnableItemLoader;
        // The reverse of the line above: item drops stop when the unit goes inactive.
        unitContext.OnStartInactive += component.DisableItemLoader;
        // true includes inactive children, so colliders enabled later also point back to this
        // unit.
        foreach (var c in GetComponentsInChildren<UnitCollider>(true)) {
            c.unit = this;
        }
    }

    public virtual void OnHpZero()
    {
        // A subclass may override this to handle HP 0 in its own way.
        battleContext.DieUnit(this);
    }

    void OnDestroyUnit()
    {
        // The brain is told first, so it can drop its entry in battleContext.brains once all its
        // parts are gone.
        brain.RemovePart(this);
        battleContext.RemoveUnit(this);
    }

    public virtual bool IsAvailableUltraSkill()
    {
        return false;
    }

    public void IncrementCombo(AttackRangeTrigger trigger)
    {
        _comboCounter.IncrementCombo(trigger);
    }

    // Hits by ranges and pick-ups of recovery items.
    void OnTriggerEnter2D(Collider2D other)
    {
        // One collider may carry both an attack and an item; each is checked on its own. An attack
        // aimed at "Ours" heals, and any other target type damages.
        var attack = other.GetComponent<AttackRangeTrigger>();
        if (attack != null && attack.IsValid(this)) {
            if (attack.targetType == AttackRangeTrigger.TargetType.Ours) {
                OnHeal(attack);
            } else {
                OnDamage(attack);
            }
        }
        var item = other.GetComponent<RecoveryItemRangeTrigger>();
        if (item != null && item.IsValid(this)) {
            OnRecoveryItem(item);
        }
    }

    protected abstract void OnDamage(AttackRangeTrigger trigger);

    protected abstract void OnHeal(AttackRangeTrigger trigger);

    protected virtual void OnRecoveryItem(RecoveryItemRangeTrigger item)
    {
    }

    // Petrifaction and the like draw the unit with another material.
    public void SetSpriteMaterial(Material material)
    {
        // Restores any earlier swap first, so the saved materials are the originals rather than a
        // previous replacement.
        UnsetSpriteMaterial();
        _sprites = GetComponentsInChildren<SpriteRenderer>();
        _materials = new Material[_sprites.Length];
        for (int i = 0; i < _sprites.Length; i++) {
            _materials[i] = _sprites[i].material;
            _sprites[i].material = material;
        }
    }

    public void UnsetSpriteMaterial()
    {
        // Nothing is swapped, so there is nothing to restore.
        if (_sprites == null) {
            return;
        }
        for (int i = 0; i < _sprites.Length; i++) {
            // Sprites destroyed since the swap are skipped.
            if (_sprites[i] != null) {
                _sprites[i].material = _materials[i];
            }
        }
        // Cleared so a second call does nothing.
        _sprites = null;
    }
}
