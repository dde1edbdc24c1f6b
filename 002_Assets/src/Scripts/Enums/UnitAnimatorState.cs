// The animator's "state" parameter of a battle unit.
public enum UnitAnimatorState : int
{
    Idle = 0,
    ForceIdle = 1,
    Forward = 2,
    Back = 3,
    Attack = 10,
    Attack2 = 11,
    Attack3 = 12,
    Skill = 20,
    Jump = 21,
    SkillAir = 22,
    UltraSkillStart = 30,
    UltraSkill = 31,
    Damage = 40,
    DamageMotion = 41,
    Die = 50,
    Appear = 60,
}
