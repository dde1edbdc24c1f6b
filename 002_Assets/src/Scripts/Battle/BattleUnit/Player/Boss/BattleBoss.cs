/*
 * Joins three parts (left arm, body, right arm) under one brain. Init binds each part and the
 * child BossCollider to this boss, sends the body's HP to the UI bar, then starts the brain, which
 * uses the body part's AI in Normal mode. Parts report their death through OnPartDie. An arm's
 * death only changes the animator state, while the body's deactivates the boss, plays the death
 * sprites and destroys it once the wait and erase times pass.
 */
using UnityEngine;
using System.Collections;

// The giant boss of a boss battle: one brain for its arms and body; it falls when its body does.
public class BattleBoss : BattleUnitBrainBase
{
    public BattleBossPart leftPart;
    public BattleBossPart bodyPart;
    public BattleBossPart rightPart;
    public BossDieAnimationType dieAnimationType = BossDieAnimationType.Erase;
    public float dieWaitTime = 1f;
    public float dieEraseTime = 1f;

    BattleBossHelper _helper;

    public void Init(BattleUnitParameter parameter, BattleContext context, BattleUnitMode mode)
    {
        battleContext = context;
        // _helper is set only here, so Init must run before PlayAppear or OnPartDie.
        _helper = GetComponent<BattleBossHelper>();
        if (_helper == null) _helper = gameObject.AddComponent<BattleBossHelper>();
        leftPart.Init(this, parameter, context);
        bodyPart.Init(this, parameter, context);
        rightPart.Init(this, parameter, context);
        var bossCollider = GetComponentInChildren<BossCollider>();
        if (bossCollider != null) {
            bossCollider.boss = this;
        }
        context.ui.SetupBossBodyHpBar(bodyPart);
        InitBrain(context, mode, true);
    }

    protected override UnitAIBase GetAI(BattleUnitMode mode)
    {
        return mode == BattleUnitMode.Normal ? bodyPart.ai : null;
    }

    protected override void PlayAppear()
    {
        _helper.SetAnimatorState(BossAnimatorState.Appear);
    }

    public bool IsAlive(BattleBossPart part)
    {
        return part.unitContext.parameter.hp > 0;
    }

    public void OnPartDie(BattleBossPart part)
    {
        if (part == leftPart) {
            _helper.SetAnimatorState(BossAnimatorState.LeftDie);
        } else if (part == rightPart) {
            _helper.SetAnimatorState(BossAnimatorState.RightDie);
        } else {
            // Any part other than the two arms is handled as the body, and only this branch ends
            // the boss.
            ChangeMode(BattleUnitMode.Inactive);
            _helper.SetAnimatorState(BossAnimatorState.CenterDie);
            _helper.PlayDieSpriteAnimation(dieAnimationType, dieEraseTime, dieWaitTime, GetComponentsInChildren<SpriteRenderer>());
            StartCoroutine(DestroyLater());
        }
    }

    IEnumerator DestroyLater()
    {
        // With the default times, 1 + 1, the boss is destroyed 2 seconds after the body dies.
        yield return new WaitForSeconds(dieWaitTime + dieEraseTime);
        _helper.DestroyBoss();
    }
}
