/// <summary>
/// Side of a battle unit; None is zero, the default value.
/// </summary>
public enum UnitType
{
    None,
    Player,
    Enemy,
    PvpEnemy
}
