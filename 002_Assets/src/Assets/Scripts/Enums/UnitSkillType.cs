/// <summary>
/// Kind of unit skill; Client, its only member, is zero.
/// </summary>
public enum UnitSkillType
{
    Client
}
