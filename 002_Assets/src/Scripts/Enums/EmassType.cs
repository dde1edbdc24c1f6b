// エリアダンジョン：０，マスダンジョン：１
public enum ElatestType : int
{
    AREA = 0,
    MASS = 1
};
// ＣＡＮＴ＝－１、ＣＡＮ＝０、ＣＬＥＡＲＥＤ＝１
public enum EmassType : int
{
    /// <summary>
    /// Values run -1, 0, 1, so cannot, can and cleared sort ascending.
    /// </summary>
    CANT = -1,
    CAN = 0,
    CLEARD = 1
};
