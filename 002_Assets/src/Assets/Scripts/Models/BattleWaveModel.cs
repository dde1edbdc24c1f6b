/*
 * Holds one battle wave's data: its enemies, an optional extra enemy, drop items, an appear
 * distance and a forceAppear flag.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleWaveModel : ScriptableObject
{
    public PartyUnitDetailModel[] enemy;
    public OptionalEnemy optionalEnemy;
    public ItemData[] dropItems;
    public int appearDistance;
    public bool forceAppear;
}
