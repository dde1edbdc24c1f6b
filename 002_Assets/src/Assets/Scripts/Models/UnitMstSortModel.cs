/*
 * Holds a single integer used as a unit's collection sort key.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitMstSortModel : ScriptableObject
{
    public int collectionSort;
}
