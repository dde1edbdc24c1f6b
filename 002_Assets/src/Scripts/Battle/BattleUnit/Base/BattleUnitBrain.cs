/*
 * Gives the base brain one AI component per mode and plays the unit's appear animation.
 */
using UnityEngine;

// The brain of one unit: each mode is run by the unit's AI of that kind.
public class BattleUnitBrain : BattleUnitBrainBase
{
    BattleUnit _unit;

    public void Init(BattleUnit unit, BattleUnitMode mode, bool isVisible)
    {
        // Set before InitBrain, since a visible start in Appear mode calls PlayAppear through
        // StartAnime, which reads _unit.
        _unit = unit;
        InitBrain(unit.battleContext, mode, isVisible);
    }

    protected override UnitAIBase GetAI(BattleUnitMode mode)
    {
        switch (mode) {
        case BattleUnitMode.Normal:
            return GetComponent<NormalAI>();
        case BattleUnitMode.Skill:
            return GetComponent<SkillAI>();
        case BattleUnitMode.UltraSkill:
            return GetComponent<UltraSkillAI>();
        case BattleUnitMode.SpModeNormal:
            return GetComponent<SpModeNormalAI>();
        // Inactive, Appear and any unlisted mode run no AI, so the base brain keeps ai null there.
        default:
            return null;
        }
    }

    protected override void PlayAppear()
    {
        _unit.helper.SetAnimatorState(UnitAnimatorState.Appear);
    }
}
