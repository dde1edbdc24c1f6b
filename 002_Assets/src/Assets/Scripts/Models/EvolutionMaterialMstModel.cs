/*
 * Holds an evolution material's name, attribute, rarity and gold value.
 */
using System;
using UnityEngine;

[Serializable]
public class EvolutionMaterialMstModel : ScriptableObject
{
    public string name;
    public int attribute;
    public int rarity;
    public int gold;
}
