// The unit type of the player's side in battle.
public static class BattleParameterType
{
    public const UnitType Player = UnitType.Player;
}
