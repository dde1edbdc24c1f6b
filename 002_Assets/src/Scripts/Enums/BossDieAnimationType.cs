/// <summary>
/// Boss death animation styles with int values 0 to 2.
/// </summary>
public enum BossDieAnimationType : int
{
    Normal = 0,
    Erase = 1,
    Gray = 2,
}
