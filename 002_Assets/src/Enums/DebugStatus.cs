/// <summary>
/// Debug battle overrides, numbered 0 to 7, where 0 means none.
/// </summary>
public enum DebugStatus:int{
    None = 0,
    Unrivaled = 1,
    SkillGaugeMax=2,
    SpecialGaugeMax=3,
    GiveFixedDamage=4,
    ReceiveFixedDamage=5,
    GiveHitInvalid=6,
    ReceiveHitInvalid=7,
}
