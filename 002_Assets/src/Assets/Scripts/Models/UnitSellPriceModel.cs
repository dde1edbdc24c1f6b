/*
 * A price expressed in three currencies: virtual money, growth points and medals.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitSellPriceModel : ScriptableObject
{
    public int virtualMoney;
    public int unitGrowthPoint;
    public int medal;
}
