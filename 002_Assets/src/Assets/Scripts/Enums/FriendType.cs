/// <summary>
/// Where a battle unit comes from; BattleFriendType.Player uses None for own units.
/// </summary>
public enum FriendType
{
    None,
    Helper,
    FromParty1,
    FromParty2
}
