/// <summary>
/// Whom a unit skill applies to; Self is zero, the default.
/// </summary>
public enum UnitSkillTargetType
{
    Self,
    Player,
    Battle,
    OnlyMyParty,
    WholeParty,
    Leader,
    Enemies
}
