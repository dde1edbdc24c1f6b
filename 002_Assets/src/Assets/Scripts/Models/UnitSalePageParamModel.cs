/*
 * Holds a single summon flag passed as a sale page parameter.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitSalePageParamModel : ScriptableObject
{
    public bool isSummon;
}
