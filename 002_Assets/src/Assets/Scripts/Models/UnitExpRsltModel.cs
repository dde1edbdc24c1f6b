/*
 * Holds a single afterMaxUnit value.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitExpRsltModel : ScriptableObject
{
    public int afterMaxUnit;
}
