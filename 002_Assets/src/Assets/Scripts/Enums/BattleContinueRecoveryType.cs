/// <summary>
/// What a battle continue restores; HP, value 1, is its only member.
/// </summary>
public enum BattleContinueRecoveryType
{
    HP = 1
}
