/*
 * Response carrying one UnitModel and an array of UnitStoryMstModel entries.
 */
using System;

[Serializable]
public class EntireUnitRes : BaseMsgPackDataRes
{
    public UnitModel unit;
    public UnitStoryMstModel[] unitStoryMst;
}
