/*
 * Summon result: premium effect flag, summoned units and two string-keyed counters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SummonResultModel : ScriptableObject
{
    public bool premiumEffect;
    public UnitMstModel[] summonResultUnitList;
    /// <summary>
    /// Both counters start as empty dictionaries, so they are non-null before any entry is added.
    /// </summary>
    public Dictionary<string, int> detailButtonClickedCount = new Dictionary<string, int>();
    public Dictionary<string, int> richAnimLookedCount = new Dictionary<string, int>();
}
