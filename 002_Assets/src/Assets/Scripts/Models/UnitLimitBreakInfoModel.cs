/*
 * Limit break info: price and the unit before and after.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitLimitBreakInfoModel : ScriptableObject
{
    public UnitSellPriceModel price;
    public UnitSimpleModel beforeUnitDetail;
    public UnitSimpleModel afterUnitDetail;
}
