// A battle unit's friend type that marks the player's own units.
public static class BattleFriendType
{
    public const FriendType Player = FriendType.None;
}
