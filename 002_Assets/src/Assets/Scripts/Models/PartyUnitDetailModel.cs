/*
 * Holds one party unit's battle detail: ids, level, leader and partner flags, attribute, hp, name,
 * category and battle parameters; BattleWaveModel uses it for a wave's enemies.
 */
using System;
using UnityEngine;

[Serializable]
public class PartyUnitDetailModel : ScriptableObject
{
    public int unitDataId;
    public int unitMstId;
    public int unitLevel;
    public bool isLeaderUnit;
    public bool isPartnerUnit;
    public int attribute;
    public int hp;
    public string name;
    public string category;
    public BattleUnitParameter parameter;
}
