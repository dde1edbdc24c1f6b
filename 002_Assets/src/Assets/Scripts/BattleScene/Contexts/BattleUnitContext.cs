/*
 * Holds one battle unit's state during a fight: `initialParameter` keeps the fixed values and
 * `parameter` keeps the live ones. The Update methods clamp changes to those limits and report
 * them to the unit and the shared `battleContext`. The Notice methods raise the matching events,
 * and for attacks they also record or clear the attack state in `parameter`. The `Func` events act
 * as hook chains: the Apply and GetEffective methods pass a value through each handler in
 * subscription order, and the bool queries combine handler answers as "any true" or "all true".
 * `ResetParameter` rebuilds the combat stats from the fixed values when the unit enters the field.
 */
using System.Collections.Generic;
using UnityEngine;
using DamageUtility;

[System.Serializable]
public class BattleUnitContext
{
    /// <summary>
    /// Upper bounds for clamping come from here: hp and superArmorPoint are never raised above
    /// these values by the Update methods.
    /// </summary>
    public BattleUnitParameter initialParameter;//	このゲームとしての、このキャラの固定値。
    /// <summary>
    /// Every Update and Notice method reads and writes this object, so it must be assigned before
    /// any of them is called.
    /// </summary>
    public BattleUnitRuntimeParameter parameter;//	実際のハードコードの、実値の採用。

    /// <summary>
    /// Shared battle state; this class uses it for the current target, party HP and break-count
    /// notices, the max-combo record and the AI setting.
    /// </summary>
    public BattleContext battleContext;
    public BattleUnitBase unit;
    public BattleThumbnail thumbnail;

    /// <summary>
    /// Read by `UpdateSkillCount` through `unit.unitContext`, where it blocks skill-count changes
    /// while true.
    /// </summary>
    private bool _invincibleMode = false;

    /// <summary>
    /// Backing value for `SkillCountMax`, starting at 1 and serving as the upper clamp for the
    /// skill count.
    /// </summary>
    public int _SkillCountMax = 1;

    ////////////////////////////////////////////////////////////////////////

    public event System.Action OnChangeHp;
    /// <summary>
    /// Raised after the skill count is clamped, including when infinite mode is switched on.
    /// </summary>
    public event System.Action OnChangeSkillCount;
    public event System.Action OnChangeUltraSkillPower;
    /// <summary>
    /// Combo and break events pass `this.unit` so that shared listeners can tell which unit
    /// changed.
    /// </summary>
    public event System.Action<BattleUnitBase> OnChangeComboCount;
    public event System.Action<BattleUnitBase> OnChangeBreakCount;

    /// <summary>
    /// Plain notification events, each raised only by its matching Notice method below and skipped
    /// when it has no subscribers.
    /// </summary>
    public event System.Action OnAttackMotion;
    public event System.Action OnStartInactive;
    public event System.Action OnFinishInactive;
    public event System.Action OnStartInBarrier;	//	バリアの範囲内に居る
    public event System.Action OnFinishInBarrier;
    public event System.Action OnStartIdle;
    public event System.Action OnStartAttack;
    public event System.Action OnFinishAttack;
    public event System.Action OnStartBadStatus;
    public event System.Action OnFinishBadStatus;
    public event System.Action OnShow;
    public event System.Action OnHide;
    public event System.Action OnDie;
    public event System.Action OnDestroy;
    public event System.Action OnSetTarget;
    public event System.Action OnUnsetTarget;
    public event System.Action<BattleUnitBase> OnStartBreak;
    public event System.Action<BattleUnitBase> OnFinishBreak;
    public event System.Action<BattleUnitMode, BattleUnitMode> OnChangeMode;
    public event System.Action OnEnableForceIdle;
    public event System.Action OnDisableForceIdle;
    
    public event System.Action OnDealDamage;
    public event System.Action OnDealedDamage;
    
    /// <summary>
    /// Hook events whose handlers are queried one by one through `GetInvocationList` rather than
    /// invoked as a single multicast call, so every handler's result is used.
    /// </summary>
    public event System.Func<bool> ShouldSwitchModeOnNeutral;
    public event System.Func<bool> ShouldFinishDamageMotion;
    
    /// <summary>
    /// Damage hooks get the damage so far and return a new value; a result with `isForce` set stops
    /// the rest of the chain.
    /// </summary>
    public event System.Func<DamageData, AttackRangeTrigger, DamageData> CalculateDealedDamageEffect;
    public event System.Func<DamageData, AttackRangeTrigger, BattleUnitBase, DamageData> CalculateDealDamageEffect;
    /// <summary>
    /// Attack and defence hooks take the running value and the attribute; each handler's output is
    /// the next handler's input.
    /// </summary>
    public event System.Func<int, UnitBattleAttribute, int> CalculateAttackEffect;  // 攻撃力
    public event System.Func<int, UnitBattleAttribute, int> CalculateDefenceEffect; // 守備力
    public event System.Func<float, BadStatus, float> CalculateBadStatusResistanceFactorEffect;
    public event System.Func<float, BadStatus, float> CalculateBadStatusProbabilityEffect;
    public event System.Func<float, BadStatus, float> CalculateBadStatusEffectiveTimeEffect;
    public event System.Func<float,float> CalculateCriticalProbabilityEffect;   // 必殺率
    public event System.Func<float,float> CalculateSkillRecoveryTimeEffect;  // 各種回復時間
    /// <summary>
    /// Vetoes: `ShouldMissHit` and `ShouldProtectBadStatus` win if any handler says true, while
    /// `ShouldBeAvailableSkill` needs every handler to say true.
    /// </summary>
    public event System.Func<bool> ShouldMissHit;    // 攻撃ミス
    public event System.Func<bool> ShouldBeAvailableSkill;
    public event System.Func<bool> ShouldProtectBadStatus;    // 状態異常を防ぐか
    /// <summary>
    /// Velocity handlers get `this.unit` first and the running velocity second.
    /// </summary>
    public event System.Func<BattleUnitBase,float,float> CalculateMoveVelocityEffect;    //速度

    public bool shouldUseTargetUnit
    {
        // True only for player-side units while the battle has a current target; enemy units
        // always get false.
        get { return (battleContext.currentTargetUnit != null && this.parameter.type == UnitType.Player) ; }
    }

    public int SkillCountMax
    {
        get
        {
            return _SkillCountMax;
        }
        set
        {
            // A value of 0 is ignored so the maximum stays as it was; any other value, negative
            // included, is stored.
            if (value != 0)
            {
                _SkillCountMax = value;
            }
        }
    }
    
    /// <summary>
    /// Read-only view of the same backing field as `SkillCountMax`.
    /// </summary>
    public int GetSkillCountMax
    {
        get
        {
            return _SkillCountMax;
        }
    }

    public bool invincibleMode
    {
        get { return _invincibleMode; }
        set { _invincibleMode = value; }
    }

    ////////////////////////////////////////////////////////////////////////

    public bool IsOurs(BattleUnitBase unit)
    {
        // Sides are decided only by comparing `parameter.type`, so any two units of the same type
        // count as allies.
        return (this.parameter.type == unit.unitContext.parameter.type);
    }
    public bool IsOthers(BattleUnitBase unit)
    {
        return (this.parameter.type != unit.unitContext.parameter.type);
    }

    public void NoticeStartAttack(BattleUnitBase target)
    {
        // The attack type and target are stored before the event fires, so `OnStartAttack`
        // handlers can read them.
        parameter.attackType = BattleUnitRuntimeParameter.AttackType.Normal;
        parameter.attackTarget = target;
        if (OnStartAttack != null)
        {
            OnStartAttack();
        }
    }

    public void NoticeStartSkill(BattleUnitBase target, float criticalProbability)
    {
        // Spends one skill count, but `UpdateSkillCount` leaves the count unchanged under the
        // debug flag, invincible mode or infinite skill count; `superSkillCount` still goes up.
        UpdateSkillCount(-1);
        parameter.superSkillCount++;
        parameter.attackType = BattleUnitRuntimeParameter.AttackType.Skill;
        parameter.attackTarget = target;
        parameter.criticalProbability = criticalProbability;
        if (OnStartAttack != null)
        {
            OnStartAttack();
        }
    }

    public void NoticeStartUltraSkill(BattleUnitBase target, float usePower, float criticalProbability)
    {
        // Spends `usePower` from the 0 to 1 gauge; for example, 0.7 minus 0.5 leaves 0.2, and 0.3
        // minus 0.5 clamps to 0.
        UpdateUltraSkillPower(-usePower);
        parameter.esotericSkillCount++;
        parameter.attackType = BattleUnitRuntimeParameter.AttackType.UltraSkill;
        parameter.attackTarget = target;
        parameter.criticalProbability = criticalProbability;
        if (OnStartAttack != null)
        {
            OnStartAttack();
        }
    }

    public void NoticeFinishAttack()
    {
        // The event fires before the attack state is cleared, so `OnFinishAttack` handlers still
        // see the type, target and critical probability of the attack that just ended.
        if (OnFinishAttack != null)
        {
            OnFinishAttack();
        }
        parameter.attackType = BattleUnitRuntimeParameter.AttackType.None;
        parameter.attackTarget = null;
        parameter.criticalProbability = 0f;
    }

    public void NoticeAttackMotion()
    {
        if (OnAttackMotion != null)
        {
            OnAttackMotion();
        }
    }

    public void NoticeStartInactive()
    {
        if (OnStartInactive != null)
        {
            OnStartInactive();
        }
    }

    public void NoticeFinishInactive()
    {
        if (OnFinishInactive != null)
        {
            OnFinishInactive();
        }
    }

    public void NoticeStartIdle()
    {
        if (OnStartIdle != null)
        {
            OnStartIdle();
        }
    }

    public void NoticeStartBadStatus()
    {
        if (OnStartBadStatus != null)
        {
            OnStartBadStatus();
        }
    }

    public void NoticeFinishBadStatus()
    {
        if (OnFinishBadStatus != null)
        {
            OnFinishBadStatus();
        }
    }

    public void NoticeStartInBarrier()
    {
        if( OnStartInBarrier != null )
        {
            OnStartInBarrier();
        }
    }

    public void NoticeFinishInBarrier()
    {
        if (OnFinishInBarrier != null)
        {
            OnFinishInBarrier();
        }
    }

    public void NoticeShow()
    {
        if (OnShow != null)
        {
            OnShow();
        }
    }

    public void NoticeHide()
    {
        if (OnHide != null)
        {
            OnHide();
        }
    }

    public void NoticeChangeMode(BattleUnitMode prev, BattleUnitMode next)
    {
        if (OnChangeMode != null)
        {
            OnChangeMode(prev, next);
        }
    }

    public void NoticeDie()
    {
        if (OnDie != null)
        {
            OnDie();
        }
    }

    public void NoticeDestroy()
    {
        if (OnDestroy != null)
        {
            OnDestroy();
        }
    }

    public void NoticeSetTarget()
    {
        if (OnSetTarget != null)
        {
            OnSetTarget();
        }
    }

    public void NoticeUnsetTarget()
    {
        if (OnUnsetTarget != null)
        {
            OnUnsetTarget();
        }
    }

    public void NoticeEnableForceIdle()
    {
        if (OnEnableForceIdle != null)
        {
            OnEnableForceIdle();
        }
    }

    public void NoticeDisableForceIdle()
    {
        if (OnDisableForceIdle != null)
        {
            OnDisableForceIdle();
        }
    }

    public void NoticeDealDamage()
    {
        if (OnDealDamage != null)
        {
            OnDealDamage();
        }
    }

    public void NoticeDealedDamage()
    {
        if (OnDealedDamage != null)
        {
            OnDealedDamage();
        }
    }

    /// <summary>
    /// `OnStartBreak` and `OnFinishBreak` pass the owning unit, unlike most Notice events, which
    /// take no arguments.
    /// </summary>
    public void NoticeStartBreak()
    {
        if (OnStartBreak != null)
        {
            OnStartBreak(this.unit);
        }
    }

    public void NoticeFinishBreak()
    {
        if (OnFinishBreak != null)
        {
            OnFinishBreak( this.unit );
        }
    }

    public int UpdateHp( int delta )
    {
        // With the Unrivaled debug status set, no HP change happens, no events fire and 0 is
        // returned.
        if (parameter.DebugStatus.Unrivaled != null)
        {
            return 0;
        }

        int previous = parameter.hp;
        // The new HP is clamped to [0, max]; for example, hp 30, max 100 and delta -50 give 0, so
        // the return value is -30, not -50.
        parameter.hp = Mathf.Clamp(parameter.hp + delta, 0, initialParameter.hp);

        //チュートリアル復活戦
        if (parameter.hp == 0 && parameter.type == UnitType.Player && TutorialManager.CanRetireBattle() == false)
        {
            // In the tutorial, a player unit that cannot retire is held at 1 HP, so the zero-HP
            // handling below is not reached for it.
            parameter.hp = 1;
        }
        // The return value is the change actually applied after clamping and the tutorial floor.
        int diffValue = parameter.hp - previous;

        // The party total is refreshed before `OnHpZero` and `OnChangeHp`, so those handlers see
        // the updated party HP.
        battleContext.NoticeChangePartyHp(parameter.type);

        if (parameter.hp == 0)
        {
            unit.OnHpZero();
        }

        if (OnChangeHp != null)
        {
            OnChangeHp();
        }
        return diffValue;
    }

    public void UpdateSkillCount(int delta)
    {
        if(parameter.DebugStatus.SkillGaugeMax != null){
            return;
        }

        // Checks `invincibleMode` through `unit.unitContext` rather than on this instance, so
        // `unit` must be set.
        if (unit.unitContext.invincibleMode)
        {
            return;
        }

        if (parameter.isInfinitySkillCount)
        {
            return;
        }

        // For example, count 1, delta -1 and max 3 give 0, and a further -1 still gives 0.
        parameter.skillCount = Mathf.Clamp(parameter.skillCount + delta, 0, SkillCountMax );
        if (OnChangeSkillCount == null)
        {
            return;
        }
        OnChangeSkillCount();
    }

    public void SetInfinitySkillCount()
    {
        // Turning on infinite mode leaves the stored count as it is; it only stops
        // `UpdateSkillCount` from changing it.
        parameter.isInfinitySkillCount = true;
        if (OnChangeSkillCount != null)
        {
            OnChangeSkillCount();
        }
    }

    public void UnsetInfinitySkillCount()
    {
        parameter.isInfinitySkillCount = false;
        // Adding the maximum and clamping fills the gauge, so the unit starts again at full count
        // when infinite mode ends.
        UpdateSkillCount(SkillCountMax); // 最大値からスタートする
    }

    public void ForceUpdateSkillCount(int delta)
    {
        // Unlike `UpdateSkillCount`, this skips the debug, invincible and infinite-mode checks and
        // always applies the clamped change.
        parameter.skillCount = UnityEngine.Mathf.Clamp(parameter.skillCount + delta, 0, SkillCountMax);
        if (OnChangeSkillCount == null)
        {
            return;
        }
        OnChangeSkillCount();
    }

    public void UpdateUltraSkillPower(float delta)
    {
        if (parameter.DebugStatus.SpecialGaugeMax != null)
        {
            return;
        }

        // The ultra-skill gauge is a fraction from 0 to 1; for example, 0.8 plus 0.5 is stored as
        // 1.
        parameter.ultraSkillPower = Mathf.Clamp(parameter.ultraSkillPower+delta, 0f, 1f);
        if (OnChangeUltraSkillPower == null)
        {
            return;
        }
        OnChangeUltraSkillPower();
    }

    public int UpdateSuperArmorPoint(int delta)
    {
        int previous = parameter.superArmorPoint;
        // Armor is clamped to [0, initial value], and the battle context is told about the break
        // count on every call, even when nothing changed.
        parameter.superArmorPoint = Mathf.Clamp(parameter.superArmorPoint + delta, 0, initialParameter.superArmorPoint);
        int diffValue = parameter.superArmorPoint - previous;
        
        battleContext.NoticeChangeBreakCount();
        
        return diffValue;
    }
    
    public void HideBreakCount()
    {       
        // Sends the same break-count notice as `UpdateSuperArmorPoint` without changing any armor
        // value.
        battleContext.NoticeChangeBreakCount();
    }

    public void StartComboCount(int increment = 1)
    {
        // Stores when the combo began using `Time.time`, then counts the first hits.
        parameter.ongoingComboStartTime = Time.time;
        IncrementComboCount(increment);
    }

    public void IncrementComboCount(int increment = 1)
    {
        parameter.combo += increment;
        if( OnChangeComboCount == null )
        {
            return;
        }
        OnChangeComboCount(this.unit);
        // Called with the combo count after the increment.
        saveMaxCombo(parameter.combo);
    }

    public void ResetComboCount()
    {
        // The combo count returns to 0 before the listeners are told.
        parameter.combo = 0;
        if( OnChangeComboCount == null )
        {
            return;
        }
        OnChangeComboCount(this.unit);
    }

    private void saveMaxCombo(int comboCount)
    {
        // Only a new battle-wide record, strictly above `endData.maxCombo`, is stored and passed
        // to `captureCombo`.
        if (comboCount > battleContext.endData.maxCombo)
        {
            battleContext.endData.maxCombo = comboCount;
            battleContext.captureCombo(comboCount);
        }
    }

    public bool IsSwitchModeOnNeutral()
    {
        // With no handlers the answer is false; otherwise the first handler returning true ends
        // the loop, so later handlers are not called.
        if (ShouldSwitchModeOnNeutral == null)
        {
            return false;
        }
        foreach(System.Func<bool> t in ShouldSwitchModeOnNeutral.GetInvocationList())
        {
            if (t())
            {
                return true;
            }
        }
        return false;
    }

    public bool IsFinishDamageMotion()
    {
        if (ShouldFinishDamageMotion == null)
        {
            // All handlers must agree: with none the answer is true, and the first false stops the
            // loop.
            return true;
        }
        foreach(System.Func<bool> t in ShouldFinishDamageMotion.GetInvocationList())
        {
            if (!t())
            {
                return false;
            }
        }
        return true;
    }

    public DamageData ApplyDealedDamageEffect(DamageData damageData, AttackRangeTrigger trigger)
    {
        if (CalculateDealedDamageEffect == null)
        {
            return damageData;
        }
        // Damage already marked `isForce` goes through unchanged, and a handler that sets
        // `isForce` stops the handlers after it from running.
        if (damageData.isForce)
        {
            return damageData;
        }
        foreach (System.Func<DamageData, AttackRangeTrigger, DamageData> t in CalculateDealedDamageEffect.GetInvocationList())
        {
            damageData = t(damageData, trigger);
            if (damageData.isForce)
            {
                break;
            }
        }
        return damageData;
    }

    public DamageData ApplyDealDamageEffect(DamageData damageData, AttackRangeTrigger trigger, BattleUnitBase target)
    {
        if (CalculateDealDamageEffect == null)
        {
            return damageData;
        }
        // Same forced-damage rule as `ApplyDealedDamageEffect`, with the target unit also passed
        // to each handler.
        if (damageData.isForce)
        {
            return damageData;
        }
        foreach (System.Func<DamageData, AttackRangeTrigger, BattleUnitBase, DamageData> t in CalculateDealDamageEffect.GetInvocationList())
        {
            damageData = t(damageData, trigger, target);
            if (damageData.isForce)
            {
                break;
            }
        }
        return damageData;
    }

    public int GetEffectiveAttack(UnitBattleAttribute attribute)
    {
        if (CalculateAttackEffect == null)
        {
            return parameter.attack;
        }
        // Starts from the runtime attack and passes it through every handler in order, so a +10
        // handler then a x2 handler turn 50 into 120.
        int attack = parameter.attack;
        foreach (System.Func<int, UnitBattleAttribute, int> t in CalculateAttackEffect.GetInvocationList())
        {
            attack = t(attack, attribute);
        }
        return attack;
    }

    public int GetEffectiveDefence(UnitBattleAttribute attribute)
    {
        if (CalculateDefenceEffect == null)
        {
            return parameter.defence;
        }
        // Defence follows the same chain as attack, starting from the runtime defence.
        int defence = parameter.defence;
        foreach (System.Func<int, UnitBattleAttribute, int> t in CalculateDefenceEffect.GetInvocationList())
        {
            defence = t(defence, attribute);
        }
        return defence;
    }

    public float ApplyBadStatusResistanceFactorEffect(float resistanceFactor, BadStatus badStatus)
    {
        if (CalculateBadStatusResistanceFactorEffect == null)
        {
            return resistanceFactor;
        }
        // Each handler receives the factor returned by the previous one, along with the bad status
        // being checked.
        foreach (System.Func<float, BadStatus, float> t in CalculateBadStatusResistanceFactorEffect.GetInvocationList())
        {
            resistanceFactor = t(resistanceFactor,badStatus);
        }
        return resistanceFactor;
    }

    public float ApplyBadStatusProbabilityEffect(float probability, BadStatus badStatus)
    {
        if (CalculateBadStatusProbabilityEffect == null)
        {
            return probability;
        }
        foreach (System.Func<float, BadStatus, float> t in CalculateBadStatusProbabilityEffect.GetInvocationList())
        {
            probability = t(probability, badStatus);
        }
        return probability;
    }

    public float ApplyBadStatusEffectiveTimeEffect(float effectiveTime, BadStatus badStatus)
    {
        if (CalculateBadStatusEffectiveTimeEffect == null)
        {
            return effectiveTime;
        }
        foreach (System.Func<float, BadStatus, float> t in CalculateBadStatusEffectiveTimeEffect.GetInvocationList())
        {
            effectiveTime = t(effectiveTime,badStatus);
        }
        return effectiveTime;
    }
    
    public float GetEffectiveCriticalProbability()
    {
        // `criticalRatioUp` is a percentage, so base 0.3 plus 25 gives 0.55, which is capped to
        // 0.5; the cap applies before the hooks, which may still return more.
        float probability = (parameter.criticalProbability + parameter.criticalRatioUp / 100f);
        if (probability > 0.5f)
        {
            probability = 0.5f;
        }

        if (CalculateCriticalProbabilityEffect == null)
        {
            return probability;
        }
    
        foreach (System.Func<float,float> t in CalculateCriticalProbabilityEffect.GetInvocationList())
        {
            probability = t(probability);
        }
        return probability;
    }
    
    public float ApplySkillRecoveryTimeEffect(float time)
    {
        if (CalculateSkillRecoveryTimeEffect == null)
        {
            return time;
        }
        // Recovery time goes through each handler in order; with no handlers the input is returned
        // as it is.
        foreach (System.Func<float, float> t in CalculateSkillRecoveryTimeEffect.GetInvocationList())
        {
            time = t(time);
        }
        return time;
    }

    public bool IsMissMyHit()
    {
        if (ShouldMissHit == null)
        {
            return false;
        }
        // Any handler returning true makes this unit's hit miss; later handlers are not called.
        foreach (System.Func<bool> t in ShouldMissHit.GetInvocationList())
        {
            if (t())
            {
                return true;
            }
        }
        return false;
    }

    public bool IsAllowMissYourHit()
    {
        // Returns the inverse of `allowOverKill`.
        return !parameter.allowOverKill;
    }

    public bool IsAvailableSkill()
    {
        if (ShouldBeAvailableSkill == null)
        {
            return true;
        }
        // The skill is allowed only if every handler returns true; with no handlers it is allowed.
        foreach (System.Func<bool> t in ShouldBeAvailableSkill.GetInvocationList())
        {
            if (!t())
            {
                return false;
            }
        }
        return true;
    }

    public bool IsProtectBadStatus()
    {
        if (ShouldProtectBadStatus == null)
        {
            return false;
        }
        // Any single true protects the unit from the bad status.
        foreach (System.Func<bool> t in ShouldProtectBadStatus.GetInvocationList())
        {
            if (t())
            {
                return true;
            }
        }
        return false;
    }

    public float ApplyMoveVelocityEffect(float velocity)
    {
        if (CalculateMoveVelocityEffect == null)
        {
            return velocity;
        }
        foreach (System.Func<BattleUnitBase, float,float> t in CalculateMoveVelocityEffect.GetInvocationList())
        {
            // Each handler gets this unit and the velocity returned by the previous handler.
            velocity = t(this.unit,velocity);
        }
        return velocity;
    }

    // 戦場に入場する時に実行される
    public void ResetParameter()
    {
        //	戦闘で利用しているパラメータを、ハードコードしている初期値で上書き。
           parameter.speed = initialParameter.speed;
           // Only the combat stats listed here are reset; hp, skill count, ultra-skill power,
           // combo and armor points are left as they are.
           parameter.attack = initialParameter.attack;
           parameter.defence = initialParameter.defence;
           parameter.attackPenetrate = initialParameter.attackPenetrate;
           parameter.comboLimitTimeInAir = initialParameter.comboLimitTimeAir;
           parameter.comboLimitTimeOnGround = initialParameter.comboLimitTimeOnGround;
           parameter.skillUpCount  = initialParameter.skillUpCount;
           parameter.armorRateUp  = initialParameter.armorRateUp;
           parameter.criticalPowerUp  = initialParameter.criticalPowerUp;
           parameter.criticalRatioUp  = initialParameter.criticalRatioUp;
        
           parameter.addBadStatusPoison  = initialParameter.addBadStatusPoison;
           parameter.addBadStatusPalsy  = initialParameter.addBadStatusPalsy;
           parameter.addBadStatusCurse  = initialParameter.addBadStatusCurse;
           parameter.addBadStatusPetrifaction  = initialParameter.addBadStatusPetrifaction;
           parameter.addBadStatusBlind  = initialParameter.addBadStatusBlind;
           parameter.addBadStatusSilent  = initialParameter.addBadStatusSilent;
        
           parameter.defBadStatusPoison  = initialParameter.defBadStatusPoison;
           parameter.defBadStatusPalsy  = initialParameter.defBadStatusPalsy;
           parameter.defBadStatusCurse  = initialParameter.defBadStatusCurse;
           parameter.defBadStatusPetrifaction  = initialParameter.defBadStatusPetrifaction;
           parameter.defBadStatusBlind  = initialParameter.defBadStatusBlind;
           parameter.defBadStatusSilent  = initialParameter.defBadStatusSilent;
           // Index 0 is `ResistanceLevel.None`, followed by poison, paralysis, curse,
           // petrifaction, darkness and silence in that order, so code that reads this array by
           // index depends on this layout.
           parameter.resistances = new ResistanceLevel[] 
           { 
               ResistanceLevel.None,
               this.initialParameter.poisonResistance, // 各属性に対する完全耐性
               this.initialParameter.paralysisResistance,
               this.initialParameter.curseResistance,
               this.initialParameter.petrifactionResistance,
               this.initialParameter.darknessResistance,
               this.initialParameter.silenceResistance,
           };
           // A new dictionary is built on each reset; a null or empty source leaves it empty, and
           // a repeated `jobType` keeps the last rate listed.
           Dictionary<JobType, float> penetrateRates = new Dictionary<JobType, float>();
           if (!ArrayUtility.IsNullOrEmpty(this.initialParameter.penetrateRates))
           {
               foreach (var penetrateRateData in this.initialParameter.penetrateRates)
               {
                   penetrateRates[penetrateRateData.jobType] = penetrateRateData.penetrateRate;
               }
           }
           parameter.penetrateRates = penetrateRates;

        //AIの設定で追加する物を再構築
        AISetting AI = battleContext.setting.AI;
        // Damage factors grow linearly with skill level; for example, level 3 with
        // `skillLevelDamageFactor` 0.1 gives 1.3, and level 0 gives 1.
        parameter.skillDamageFactor = 1 + this.initialParameter.superSkillLevel * AI.skillLevelDamageFactor;
        parameter.ultraSkillDamageFactor = 1 + this.initialParameter.esotericSkillLevel * AI.skillLevelDamageFactor;
    }
}
