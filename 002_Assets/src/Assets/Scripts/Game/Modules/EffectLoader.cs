/*
 * Instantiates an effect prefab under a new root placed on a target: the owning unit, its attack
 * target or the surface effect camera. Activating the component loads one persistent instance, and
 * disabling destroys it. In auto-destroy mode, each Load spawns a new copy that is handed to a
 * self-destroy component. Load positions the root from the target's box collider, copies this
 * object's scale and rotation, and optionally moves the root beside the target and unmirrors it.
 * It then ties particle pausing to the unit or the world.
 */
using UnityEngine;

public class EffectLoader : BattleBehaviour
{
    public enum EffectType
    {
        Particle,
        Animation,
    }

    public enum CloneType
    {
        Child,
        Sibiling,
        Camera,
        TargetChild,
        TargetSibiling,
    }

    public enum PivotType
    {
        Origin,
        Bottom,
        Center,
    }

    public enum RotationType
    {
        Normal,
        Identity,
        IgnoreTargetRotation,
    }

    public GameObject effect;
    public EffectType effectType;
    /// <summary>
    /// When false, only one instance exists at a time, and later Load calls return null until
    /// OnDisable clears it.
    /// </summary>
    public bool autoDestoryEffect;
    public bool applyTargetDirection;
    public bool syncPosition;

    public CloneType cloneType;
    public PivotType pivot;
    public RotationType rotationType;

    BattleUnitBase _unit;
    GameObject _instance;
    Transform _cloneTransform;

    public void Init(BattleContext battleContext, BattleUnitBase unit)
    {
        Init(battleContext);
        _unit = unit;
        // Units mirrored by an x scale of exactly -1 force direction handling on.
        if (unit.transform.localScale.x == -1f)
        {
            applyTargetDirection = true;
        }
    }

    void OnEnable()
    {
        Load();
    }

    void Update()
    {
        // Only a persistent instance is tracked, so auto-destroy copies never follow this object.
        if (_cloneTransform == null || !syncPosition) return;
        _cloneTransform.localPosition = this.transform.localPosition;
    }

    void OnDisable()
    {
        if (_instance == null) return;
        GameObject.Destroy(_instance);
        _instance = null;
        _cloneTransform = null;
    }

    public GameObject Load()
    {
        return Load(null, pivot, null);
    }

    public GameObject Load(BattleUnitBase unit)
    {
        return Load(unit.gameObject, pivot, unit.parent);
    }

    public GameObject Load(BattleUnitBase unit, PivotType pivot)
    {
        return Load(unit.gameObject, pivot, unit.parent);
    }

    public GameObject Load(GameObject target)
    {
        return Load(target, pivot, null);
    }

    public GameObject Load(GameObject target, PivotType pivot, Transform parent)
    {
        if (effect == null) return null;

        if (!autoDestoryEffect && _instance != null)
        {
            return null;
        }

        target = DetermineTarget(target);

        var root = GameObjectUtility.AddChild(effect.name, target);
        var rootTransform = root.transform;

        var clone = GameObjectUtility.AddChild(root, effect);
        Transform cloneTransform = clone.transform;

        // Positions are in the target's local space because the root starts as its child. A
        // collider centred at (0,1) with size (2,4) puts Bottom at (0,-1) from this object's
        // position.
        var boxes = target.collider2D as BoxCollider2D;
        switch (pivot)
        {
            case PivotType.Center:
                rootTransform.localPosition = transform.localPosition + (Vector3)boxes.center;
                break;
            case PivotType.Bottom:
                Vector2 offset = boxes.center;
                offset.y -= boxes.size.y / 2f;
                rootTransform.localPosition = transform.localPosition + (Vector3)offset;
                break;
            case PivotType.Origin:
            default:
                rootTransform.localPosition = transform.localPosition;
                break;
        }
        rootTransform.localScale = transform.localScale;
        switch (rotationType)
        {
            case RotationType.Normal:
                cloneTransform.localRotation = transform.localRotation;
                break;
            case RotationType.Identity:
                cloneTransform.rotation = Quaternion.identity;
                break;
            case RotationType.IgnoreTargetRotation:
                // Cancels the target's own local rotation, so the clone ends up with this object's
                // rotation alone.
                cloneTransform.localRotation = Quaternion.Inverse(target.transform.localRotation) * transform.localRotation;
                break;
        }

        if (cloneType == CloneType.Sibiling || cloneType == CloneType.TargetSibiling)
        {
            // Assigning the parent keeps the root's world placement, so the pivot computed under
            // the target still holds.
            rootTransform.parent = parent == null ? target.transform.parent : parent;
        }

        if (applyTargetDirection)
        {
            // A mirrored root is turned 180 degrees about the target's up axis and its x scale is
            // flipped back, so the effect faces the same way without a negative scale.
            if (rootTransform.lossyScale.x < 0)
            {
                rootTransform.Rotate(target.transform.up, 180.0f, Space.World);
                rootTransform.localScale = Vector3.Scale(rootTransform.localScale, new Vector3(-1, 1, 1));
            }
        }

        if (autoDestoryEffect)
        {
            AttachAutoDestroy(clone, root);
        }
        else
        {
            _instance = root;
            // Holds the root rather than the clone, so syncPosition moves the whole effect.
            _cloneTransform = rootTransform;
        }

        AttachPauseParticle(clone, target);

        if (!CommonScene.isEffectEnabled)
        {
            CommonScene.reduceParticles(clone);
        }

        return clone;
    }

    private GameObject DetermineTarget(GameObject target)
    {
        switch (cloneType)
        {
            case CloneType.Camera:
                target = _unit.battleContext.surfaceEffectCamera;
                break;
            case CloneType.TargetChild:
            case CloneType.TargetSibiling:
                if (_unit.unitContext.parameter.attackTarget != null)
                {
                    target = _unit.unitContext.parameter.attackTarget.gameObject;
                }
                break;
        }
        // Falls back to the owning unit when no target was given or found, so Init with a unit
        // must run before any Load.
        if (target == null)
        {
            target = _unit.gameObject;
        }
        return target;
    }

    private void AttachAutoDestroy(GameObject clone, GameObject root)
    {
        if (effectType == EffectType.Particle)
        {
            clone.AddComponent<AutoDestoryParticle>().target = root;
        }
        else
        {
            clone.AddComponent<AutoDestoryAnimation>().target = root;
        }
    }

    private void AttachPauseParticle(GameObject clone, GameObject target)
    {
        if (effectType != EffectType.Particle) return;

        // Particles placed as children of a unit get a PauseUnitParticle tied to that unit's hide
        // and show events. All others, including sibling and camera effects, get one bound to the
        // battle context.
        if (cloneType == CloneType.Child || cloneType == CloneType.TargetChild)
        {
            var unit = target.GetComponent<BattleUnitBase>();
            if (unit != null)
            {
                clone.AddComponent<PauseUnitParticle>().Init(unit);
                return;
            }
        }
        clone.AddComponent<PauseWorldParticle>().Init(context);
    }

    public void PrepareApply()
    {
        // Deactivating first means the next activation fires OnEnable, which loads the effect.
        gameObject.SetActive(false);
        enabled = true;
    }
}
