/*
 * Holds a party unit's status: ids, level, leader and partner flags, a wasDied flag, and super and
 * esoteric skill counts.
 */
using System;
using UnityEngine;

[Serializable]
public class PartyUnitStatusModel : ScriptableObject
{
    public int unitDataId;
    public int unitMstId;
    public int unitLevel;
    public bool isLeaderUnit;
    public bool isPartnerUnit;
    public bool wasDied;
    public int superSkillCount;
    public int esotericSkillCount;
}
