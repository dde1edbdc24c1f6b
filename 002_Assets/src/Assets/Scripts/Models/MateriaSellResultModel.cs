/*
 * Wraps one UnitSellPriceModel as the materia sell result.
 */
using System;
using UnityEngine;

[Serializable]
public class MateriaSellResultModel : ScriptableObject
{
    public UnitSellPriceModel sellResult;
}
