/*
 * Holds one SummonTopPageController.SummonType value.
 */
using System;
using UnityEngine;

[Serializable]
public class SummonSelectedModel : ScriptableObject
{
    public SummonTopPageController.SummonType type;
}
