/*
 * Wraps one MateriaData under the field selectedMaterialData.
 */
using System;
using UnityEngine;

[Serializable]
public class MaterialSelectedModel : ScriptableObject
{
    public MateriaData selectedMaterialData;
}
