/// <summary>
/// Battle categories, stored as explicit ints from 0 to 7.
/// </summary>
public enum BattleType : int
{
    Normal = 0,
    Boss = 1,
    Joint = 2,
    Competition = 3,
    Mass = 4,
    Daily = 5,
    Pvp = 6,//マルチバトルで味方紹介時
    Tower = 7
};
