/*
 * Runs on a boss part but borrows the boss's context, brain, animator and helper. Every
 * attackInterval seconds it picks one attack state at random from a list built from which arms are
 * alive. Idle is requested again on the next update.
 */
using UnityEngine;
using System.Collections.Generic;

// The giant boss's normal mode: one attack after another, by the arms still alive, the body or all together.
public class BossBodyAI : UnitAIBase
{
    public float attackInterval = 3f;

    BattleBoss _boss;
    BattleBossHelper _helper;
    float _nextAttackTime;
    bool _attacking;

    protected override void OnStart()
    {
        _boss = GetComponent<BattleBossPart>().boss;
        battleContext = _boss.battleContext;
        brain = _boss;
        animator = _boss.GetComponent<Animator>();
        _helper = _boss.GetComponent<BattleBossHelper>();
    }

    protected override void OnEnableMode()
    {
        _nextAttackTime = Time.time + attackInterval;
    }

    protected override void OnUpdate()
    {
        // The attack state is set for one update only, then Idle is requested.
        if (_attacking) {
            _attacking = false;
            _helper.SetAnimatorState(BossAnimatorState.Idle);
        }
        // With no players the timer stays expired but nothing is picked.
        if (Time.time < _nextAttackTime || battleContext.players.Count == 0) {
            return;
        }
        var attacks = new List<BossAnimatorState>();
        bool left = _boss.IsAlive(_boss.leftPart), right = _boss.IsAlive(_boss.rightPart);
        // Each of the three variants adds a centre attack, plus left, right and both-arm attacks
        // for living arms, e.g. only the left arm alive gives 6 choices and both give 12.
        for (int i = 0; i < 3; i++) {
            // Expects the three variants of each attack to be consecutive enum values.
            attacks.Add(BossAnimatorState.CenterAttack1 + i);
            if (left) attacks.Add(BossAnimatorState.LeftAttack1 + i);
            if (right) attacks.Add(BossAnimatorState.RightAttack1 + i);
            if (left && right) attacks.Add(BossAnimatorState.AllAttack1 + i);
        }
        _helper.SetAnimatorState(attacks[Random.Range(0, attacks.Count)]);
        _attacking = true;
        _nextAttackTime = Time.time + attackInterval;
    }

    protected override void OnRecivedFinishModeRequest(BattleUnitMode mode)
    {
        // On a mode change it forces Idle and allows the switch at once.
        _helper.SetAnimatorState(BossAnimatorState.ForceIdle);
        AllowFinishMode();
    }
}
