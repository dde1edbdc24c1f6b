/*
 * A status string paired with a UnitSimpleModel.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitArmMateriaModel : ScriptableObject
{
    public string status;
    public UnitSimpleModel unitData;
}
