/*
 * Holds one evolution material's master id, name, image and count num.
 */
using System;
using UnityEngine;

[Serializable]
public class EvolutionMaterialData : ScriptableObject
{
    public int evolutionMaterialMstId;
    public string name;
    public string img;
    public int num;
}
