/// <summary>
/// Unit battle type values start at 1, so zero is no member.
/// </summary>
public enum UnitBattleType
{
    ShortPhysic = 1,
    LongPhysic = 2,
    AttackMagic = 3,
    HealingMagic = 4
}
