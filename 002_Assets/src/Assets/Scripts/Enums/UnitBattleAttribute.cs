/// <summary>
/// Battle attribute of a unit; None is zero, the default value.
/// </summary>
public enum UnitBattleAttribute
{
    None,
    Fire,
    Water,
    Wind,
    Light,
    Dark
}
