/*
 * Holds an isPartyCostOver flag with the party cost before and after.
 */
using System;
using UnityEngine;

[Serializable]
public class PartyCostOverModel : ScriptableObject
{
    public bool isPartyCostOver;
    public int beforeCost;
    public int afterCost;
}
