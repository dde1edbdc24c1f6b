/// <summary>
/// Ability status values start at 1, so zero is no member.
/// </summary>
public enum Pentagram_AbilityStatus
{
    LEARNING = 1,
    EQUIPPED = 2
}
