using UnityEngine;

// A character on the battlefield (a player's unit, an enemy, a PvP opponent), run by the AIs of its prefab.
public class BattleUnit : BattleUnitBase
{
    [System.Serializable]
    public class UIParameter
    {
        public Texture normalFace;  // the face of the thumbnail
    }

    public UIParameter uiParameter = new UIParameter();
    public UnitAnimationSetting animationSetting = new UnitAnimationSetting();
    public UnitAISetting aiSetting = new UnitAISetting();

    public SpriteRenderer spriteRenderer { get { return GetComponentInChildren<SpriteRenderer>(); } }

    public void Init(UnitType type, BattleUnitParameter parameter, BattleContext context, BattleUnitMode mode, bool isVisible)
    {
        Init(type, parameter, new BattleUnitRuntimeParameter(type, parameter), context, mode, isVisible);
    }

    public void Init(UnitType type, BattleUnitParameter initialParameter, BattleUnitRuntimeParameter parameter, BattleContext context, BattleUnitMode mode, bool isVisible)
    {
        var unitBrain = gameObject.AddComponent<BattleUnitBrain>();
        InitUnit(type, initialParameter, parameter, context, unitBrain);
        if (initialParameter.skillRecoveryTimeMax > 0f) {
            aiSetting.skillRecoveryTimeMin = initialParameter.skillRecoveryTimeMin;
            aiSetting.skillRecoveryTimeMax = initialParameter.skillRecoveryTimeMax;
        }
        if (initialParameter.enemySuperArmorAccessionValuePerSecond > 0f) {
            aiSetting.enemySuperArmorAccessionStartTime = initialParameter.enemySuperArmorAccessionStartTime;
            aiSetting.enemySuperArmorAccessionValuePerSecond = initialParameter.enemySuperArmorAccessionValuePerSecond;
        }
        helper.LookAtRegular();
        gameObject.AddComponent<SkillCounter>().Init(this);
        unitBrain.parts.Add(this);
        foreach (var ai in GetComponents<UnitAIBase>()) {
            ai.Init();
        }
        unitBrain.Init(this, mode, isVisible);
    }

    // The unit joins the battle on its first frame, once the page's UI listens for it (thumbnails).
    void Start()
    {
        if (unitContext != null) {
            battleContext.AddUnit(this);
        }
    }

    // A waiting (inactive) unit is hit as in its normal mode (the tutorial's skills strike idle foes); felled, it wakes to die.
    protected override void OnDamage(AttackRangeTrigger trigger)
    {
        bool inactive = brain.mode == BattleUnitMode.Inactive;
        UnitAIBase ai = inactive ? GetComponent<NormalAI>() : brain.currentAI;
        if (ai != null) {
            ai.OnDamage(trigger);
        }
        if (inactive && unitContext.parameter.hp == 0) {
            brain.SwitchMode(BattleUnitMode.Normal);
        }
        _hitWhileInactive = inactive && unitContext.parameter.hp > 0;
    }

    bool _hitWhileInactive;

    // A waiting unit that was hit stands idle again once its damage motion is over (the boss tutorial waits for that).
    void Update()
    {
        if (_hitWhileInactive && brain.mode == BattleUnitMode.Inactive && Time.time >= unitContext.parameter.damageMotionFinishTime) {
            _hitWhileInactive = false;
            helper.SetAnimatorState(UnitAnimatorState.Idle);
            unitContext.NoticeStartIdle();
        }
    }

    protected override void OnHeal(AttackRangeTrigger trigger)
    {
        anyAI.OnHeal(trigger);
    }

    protected override void OnRecoveryItem(RecoveryItemRangeTrigger item)
    {
        switch (item.itemType) {
        case RecoveryItemRangeTrigger.RecoveryItemType.Power:
            RecoverPower(item);
            break;
        case RecoveryItemRangeTrigger.RecoveryItemType.Hp:
            anyAI.OnRecoverHp(item);
            break;
        case RecoveryItemRangeTrigger.RecoveryItemType.Fever:
            anyAI.OnFeverTime(item);
            break;
        }
    }

    public void RecoverPower(RecoveryItemRangeTrigger item)
    {
        anyAI.OnRecoverPower(item);
    }

    // Heals and items are taken in any mode, the AIs of the modes take them alike.
    UnitAIBase anyAI { get { return brain.currentAI ?? GetComponent<UnitAIBase>(); } }

    public override bool IsAvailableUltraSkill()
    {
        return GetComponent<UltraSkillAI>() != null && !unitContext.parameter.isDead;
    }

    bool IsInvokable()
    {
        return (brain.mode == BattleUnitMode.Normal || brain.mode == BattleUnitMode.SpModeNormal)
            && !battleContext.inAnotherWorld && unitContext.IsAvailableSkill();
    }

    // Another ultra skill asked for or playing (its cut-in may have yet to take the battle to the other world): its start
    // stops every other unit, so a second one started alongside would stop the first and be stopped by it, and neither would end.
    bool IsUltraSkillComing()
    {
        foreach (var b in battleContext.brains) {
            if (b.isInUltraSkill) {
                return true;
            }
        }
        return false;
    }

    public bool CanInvokeUltraSkill()
    {
        return IsAvailableUltraSkill() && unitContext.parameter.ultraSkillPower >= aiSetting.ultraSkillUsePower && IsInvokable()
            && !IsUltraSkillComing();
    }

    // Tapping the thumbnail: the skill, while the skill count lasts and it has recovered.
    public bool InvokeSkill()
    {
        var parameter = unitContext.parameter;
        if (GetComponent<SkillAI>() == null || parameter.skillRecover || !IsInvokable()) {
            return false;
        }
        if (parameter.skillCount <= 0 && !parameter.isInfinitySkillCount) {
            return false;
        }
        brain.SwitchMode(BattleUnitMode.Skill);
        return true;
    }

    // Swiping the thumbnail up: the ultra skill, once its gauge is full.
    public bool InvokeUltraSkill()
    {
        if (!CanInvokeUltraSkill()) {
            return false;
        }
        brain.SwitchMode(BattleUnitMode.UltraSkill);
        return true;
    }
}
