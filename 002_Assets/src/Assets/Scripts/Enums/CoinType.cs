/// <summary>
/// Coin kinds by numeric id, running from UnitCoin 3 to UnitFragment 7.
/// </summary>
public enum CoinType
{
    UnitCoin = 3,
    GachaMedal = 4,
    Material = 5,
    EliteMaterial = 6,
    UnitFragment = 7
}
