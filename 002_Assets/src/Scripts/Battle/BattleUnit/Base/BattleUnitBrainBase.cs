using UnityEngine;
using System.Collections.Generic;

// Runs one body's modes, each mode by its AI (or none): a unit, or the giant boss with its parts.
// An AI is asked to finish its mode and allows it (or finishes by itself); only then the next mode starts.
public abstract class BattleUnitBrainBase : MonoBehaviour
{
    static readonly int AppearHash = Animator.StringToHash("Base Layer.appear");

    public BattleUnitMode mode = BattleUnitMode.Inactive;
    public bool isForseSwitch;      // switch at once, without waiting for the AI
    public readonly HashSet<BattleUnitBase> parts = new HashSet<BattleUnitBase>();
    readonly HashSet<BattleUnitBase> _removed = new HashSet<BattleUnitBase>();

    [System.NonSerialized] public BattleContext battleContext;
    protected Animator animator;
    protected UnitAIBase ai;        // the AI of the mode

    bool _requested, _reserved, _stopped, _hidden, _appearing, _appearSeen;
    BattleUnitMode _requestedMode, _reservedMode;
    int _appearWait;
    readonly Dictionary<Rigidbody2D, Vector2> _velocities = new Dictionary<Rigidbody2D, Vector2>();
    readonly Dictionary<Rigidbody2D, bool> _kinematics = new Dictionary<Rigidbody2D, bool>();
    readonly Dictionary<SpriteRenderer, Color> _colors = new Dictionary<SpriteRenderer, Color>();

    public UnitAIBase currentAI { get { return ai; } }

    // An ultra skill plays, or is asked for and waits for the AI to allow it.
    public bool isInUltraSkill { get { return mode == BattleUnitMode.UltraSkill || (_requested && _requestedMode == BattleUnitMode.UltraSkill); } }

    protected abstract UnitAIBase GetAI(BattleUnitMode mode);

    protected abstract void PlayAppear();

    // Joins the battle in the given mode; a visible body in Appear mode starts appearing.
    protected void InitBrain(BattleContext context, BattleUnitMode mode, bool isVisible)
    {
        battleContext = context;
        animator = GetComponent<Animator>();
        context.brains.Add(this);
        if (!isVisible) {
            Hide();
        }
        if (mode == BattleUnitMode.Appear) {
            this.mode = mode;
            if (isVisible) {
                StartAnime();
            }
            return;
        }
        ChangeMode(mode);
    }

    public void SwitchMode(BattleUnitMode next)
    {
        if (ai != null && ai.enabled && !isForseSwitch) {
            _requested = true;
            _requestedMode = next;
            ai.RequestFinishMode(next);
            return;
        }
        ChangeMode(next);
    }

    // The mode that follows when the AI finishes the current one.
    public void ReserveNextMode(BattleUnitMode next)
    {
        _reserved = true;
        _reservedMode = next;
    }

    public void OnAllowFinishMode()
    {
        if (_requested) {
            ChangeMode(_requestedMode);
        }
    }

    public void NoticeFinishMode(BattleUnitMode next)
    {
        if (_requested) {
            next = _requestedMode;
        } else if (_reserved) {
            next = _reservedMode;
        }
        ChangeMode(next);
    }

    protected void ChangeMode(BattleUnitMode next)
    {
        var prev = mode;
        _requested = false;
        _reserved = false;
        if (ai != null) {
            ai.enabled = false;
        }
        mode = next;
        ai = GetAI(next);
        foreach (var part in parts) {
            if (prev == BattleUnitMode.Inactive && next != BattleUnitMode.Inactive) {
                part.unitContext.NoticeFinishInactive();
            } else if (prev != BattleUnitMode.Inactive && next == BattleUnitMode.Inactive) {
                part.unitContext.NoticeStartInactive();
            }
            part.unitContext.NoticeChangeMode(prev, next);
        }
        if (ai != null) {
            ai.enabled = true;
        }
    }

    public void OnRemoveOtherUnit(BattleUnitBase unit)
    {
        if (ai != null) {
            ai.OnRemoveUnit(unit);
        }
    }

    // The body is gone: it leaves the brains when its last part does.
    public void RemovePart(BattleUnitBase part)
    {
        _removed.Add(part);
        if (_removed.Count == parts.Count) {
            battleContext.brains.Remove(this);
        }
    }

    // Held still while another unit's ultra skill plays on it.
    public void EnableForceIdle()
    {
        if (ai != null) {
            ai.enabled = false;
        }
        foreach (var part in parts) {
            part.unitContext.NoticeEnableForceIdle();
        }
    }

    public void DisableForceIdle()
    {
        if (ai != null) {
            ai.enabled = true;
        }
        foreach (var part in parts) {
            part.unitContext.NoticeDisableForceIdle();
        }
    }

    // Starts the appearance of a body loaded in Appear mode.
    public void StartAnime()
    {
        Show();
        if (mode != BattleUnitMode.Appear) {
            return;
        }
        battleContext.isBossAppearAnimationPlaying = true;
        _appearing = true;
        _appearSeen = false;
        _appearWait = 0;
        PlayAppear();
    }

    protected virtual void Update()
    {
        if (!_appearing || _stopped) {
            return;
        }
        if (animator != null && animator.GetCurrentAnimatorStateInfo(0).nameHash == AppearHash) {
            _appearSeen = true;
            return;
        }
        if (!_appearSeen && ++_appearWait < 3) {
            return;
        }
        _appearing = false;
        battleContext.isBossAppearAnimationPlaying = false;
        ChangeMode(BattleUnitMode.Inactive);
        battleContext.NoticeFinishBossAppear();
    }

    // Freezes the animation and the bodies while an ultra skill plays.
    public void StopAnime()
    {
        if (_stopped) {
            return;
        }
        _stopped = true;
        if (animator != null) {
            animator.enabled = false;
        }
        foreach (var part in parts) {
            var body = part.rigidbody2D;
            if (body == null) {
                continue;
            }
            _velocities[body] = body.velocity;
            _kinematics[body] = body.isKinematic;
            body.velocity = Vector2.zero;
            body.isKinematic = true;
        }
    }

    public void ResumeAnime()
    {
        if (!_stopped) {
            return;
        }
        _stopped = false;
        if (animator != null) {
            animator.enabled = true;
        }
        foreach (var pair in _velocities) {
            if (pair.Key != null) {
                pair.Key.isKinematic = _kinematics[pair.Key];
                pair.Key.velocity = pair.Value;
            }
        }
        _velocities.Clear();
        _kinematics.Clear();
    }

    public void Hide()
    {
        if (_hidden) {
            return;
        }
        _hidden = true;
        foreach (var sprite in GetComponentsInChildren<SpriteRenderer>()) {
            _colors[sprite] = sprite.color;
            var c = sprite.color;
            sprite.color = new Color(c.r, c.g, c.b, 0f);
        }
        foreach (var part in parts) {
            part.effect.HideEffect();
            part.unitContext.NoticeHide();
        }
    }

    public void Show()
    {
        if (!_hidden) {
            return;
        }
        _hidden = false;
        foreach (var pair in _colors) {
            if (pair.Key != null) {
                pair.Key.color = pair.Value;
            }
        }
        _colors.Clear();
        foreach (var part in parts) {
            part.effect.ShowEffect();
            part.unitContext.NoticeShow();
        }
    }
}
