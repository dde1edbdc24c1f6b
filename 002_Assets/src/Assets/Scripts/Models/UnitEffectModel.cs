/*
 * Unit growth data: ids, partner flag, level with its max and rank, before level and exp with a
 * separate raw exp, exp gained, and two skill counts.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitEffectModel : ScriptableObject
{
    public int unitDataId;
    public int unitMstId;
    public bool isPartnerUnit;
    public int unitLevel;
    public int unitLevelMax;
    public int unitLevelRank;
    public int beforeLevel;
    public int beforeExp;
    public int beforeExpRaw;
    public int unitGainExp;
    public int superSkillCount;
    public int esotericSkillCount;
}
