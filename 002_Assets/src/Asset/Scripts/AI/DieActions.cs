/*
 * Handles a unit's death. StartAction freezes the body, reports the death, drops items and
 * switches the animator to Damage. The "damage" action then loads the die effect once, hooks unit
 * destruction to the effect object's destruction, and fades the sprite each frame from the
 * effect's playback progress. "damage_end" only fades, so it needs "damage" to have started first
 * to set the particle, sprite and setting fields.
 */
using UnityEngine;

public class DieActions : UnitActionsComponent {
    private GameObject _dieEffectObject;
    private ParticleSystem _dieEffectParticle;
    private SpriteRenderer _sprite;
    private UnitAnimationSetting _setting;

    protected override void OnInit() {
        AddAction("damage", new UnitActionHandler(OnStartDamage, OnFrameDamage, UnitActionHandler.DoNothing));
        AddAction("damage_end", new UnitActionHandler(OnFrameDamageEnd));
    }

    public void StartAction() {
        // Zero velocity, kinematic body and a disabled collider keep the dying unit from moving or
        // being hit.
        rigidbody2D.velocity = Vector2.zero;
        rigidbody2D.isKinematic = true;
        collider2D.enabled = false;
        unitContext.NoticeDie();

        if (unitContext.parameter.type == UnitType.Enemy) {
            unit.helper.DrawEnemyDeadDropItem();
        } else {
            unit.helper.PlayerDeadDropItem();
        }

        StartAnimation();
    }

    protected virtual void StartAnimation() {
        unit.helper.SetAnimatorState(UnitAnimatorState.Damage);
    }

    private void OnStartDamage(AnimatorStateInfo info) {
        OnStartDamage();
    }

    private void OnStartDamage() {
        // The effect object works as a once-only flag, because OnFrameDamage calls this every
        // frame.
        if (_dieEffectObject != null) {
            return;
        }
        unit.helper.SetAnimatorState(UnitAnimatorState.DamageMotion);

        _dieEffectObject = unit.effect.LoadDieEffect();
        _dieEffectParticle = _dieEffectObject.particleSystem;
        var destory = _dieEffectObject.GetComponent<AutoDestory>();
        // The unit is removed only when the effect's AutoDestory raises OnDestoryObject.
        destory.OnDestoryObject += DestoryUnit;

        unit.voice.PlayDieVoice();
        _sprite = unit.spriteRenderer;
        _setting = unit.animationSetting;

        // GetComponentsInChildren includes the root, so the tracked particle also runs at 1.2.
        foreach (var ps in _dieEffectObject.GetComponentsInChildren<ParticleSystem>()) {
            ps.playbackSpeed = 1.2f;
        }
    }

    private void OnFrameDamage() {
        OnStartDamage();
        OnFrameDamageEnd();
    }

    private void OnFrameDamageEnd() {
        float rate = _dieEffectParticle.time / _dieEffectParticle.duration;
        // Mathf.Lerp clamps t to 0..1. With alphaStartFraction 0.2 and alphaEndFraction 0.8, rate
        // 0.5 gives t = (0.5-0.8)/(0.2-0.8) = 0.5, so alpha is 0.5; rate 0.2 or less gives 1, and
        // 0.8 or more gives 0.
        float alpha = Mathf.Lerp(0, 1, (rate - _setting.alphaEndFraction) / (_setting.alphaStartFraction - _setting.alphaEndFraction));
        _sprite.color = new Color(1, 1, 1, alpha);
    }

    protected void DestoryUnit() {
        unit.helper.DestroyUnit();
    }
}
