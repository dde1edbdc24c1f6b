/*
 * Holds a unit's detail and its evolution unit's detail, with integer values for isEvolution and
 * two unit stories.
 */
using System;
using UnityEngine;

[Serializable]
public class CollectionDetailModel : ScriptableObject
{
    public UnitDetailModel unitDetail;
    public UnitDetailModel evolutionUnitDetail;
    public int isEvolution;
    public int unitStory1;
    public int unitStory2;
}
