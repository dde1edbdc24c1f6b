/*
 * Holds one boolean flag for the unit sort indicator.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitSortIndicatorModel : ScriptableObject
{
    public bool unitSortIndicator;
}
