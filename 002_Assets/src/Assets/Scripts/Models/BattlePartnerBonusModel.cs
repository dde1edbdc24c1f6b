/*
 * Partner bonus data: a processed flag, a battle count and two point amounts.
 */
using System;
using UnityEngine;

[Serializable]
public class BattlePartnerBonusModel : ScriptableObject
{
    public bool processed;
    public int battleCount;
    public int strengthenPoint;
    public int gachaPoint;
}
