/*
 * Wraps the price returned from selling units.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitSellResultModel : ScriptableObject
{
    public UnitSellPriceModel sellResult;
}
