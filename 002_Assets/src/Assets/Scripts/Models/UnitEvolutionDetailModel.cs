/*
 * Evolution data: user, unit before and after evolution, party cost over value, and the user's
 * evolution materials.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitEvolutionDetailModel : ScriptableObject
{
    public UserDataModel user;
    public UnitSimpleModel unitData;
    public UnitSimpleModel unitDataAfterEvolution;
    public int partyCostOver;
    public UnitEvolutionMaterialDataModel[] userEvolutionMaterialData;

    /// <summary>
    /// Skips null entries and returns the first material whose mst id matches, or null when none
    /// match or the array is null.
    /// </summary>
    public UnitEvolutionMaterialDataModel GetEvolutionMaterialById(int evolutionMaterialMstId)
    {
        if (userEvolutionMaterialData != null)
        {
            foreach (UnitEvolutionMaterialDataModel m in userEvolutionMaterialData)
            {
                if (m != null && m.evolutionMaterialMstId == evolutionMaterialMstId)
                {
                    return m;
                }
            }
        }
        return null;
    }
}
