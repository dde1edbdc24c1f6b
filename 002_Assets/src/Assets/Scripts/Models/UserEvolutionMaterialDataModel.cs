/*
 * Wraps the user's array of evolution material entries.
 */
using System;
using UnityEngine;

[Serializable]
public class UserEvolutionMaterialDataModel : ScriptableObject
{
    public EvolutionMaterialData[] userEvolutionMaterialData;
}
