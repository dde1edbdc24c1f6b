/*
 * Holds a PageName in returnTo.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitDetailPageParamModel : ScriptableObject
{
    public PageName returnTo;
}
