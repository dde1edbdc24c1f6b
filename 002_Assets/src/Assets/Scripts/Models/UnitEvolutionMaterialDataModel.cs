/*
 * One evolution material: master id, held count and master data.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitEvolutionMaterialDataModel : ScriptableObject
{
    public int evolutionMaterialMstId;
    public int num;
    public EvolutionMaterialMstModel evolutionMaterialMst;
}
