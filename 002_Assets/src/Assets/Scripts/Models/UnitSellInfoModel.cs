/*
 * Pairs a unit data id with that unit's sell price.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitSellInfoModel : ScriptableObject
{
    public int unitDataId;
    public UnitSellPriceModel price;
}
