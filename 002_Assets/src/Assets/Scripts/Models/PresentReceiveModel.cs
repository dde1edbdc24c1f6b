/*
 * Result of receiving one present: display fields, int flags for new, present, limit break and
 * story release, before and after hp, attack and defense, and after values for limit break level,
 * added level, growth points, virtual money and medals.
 */
using System;
using UnityEngine;

[Serializable]
public class PresentReceiveModel : ScriptableObject
{
    public int presentDataId;
    public int categoryId;
    public string name;
    public string img;
    public int rarity;
    public int attribute;
    public int battleType;
    public int evolutionLevel;
    public int isNew;
    public int isPresent;
    public int isLimitBreak;
    public int isUnitStoryRelease;
    public int afterUnitDataId;
    public int afterLimitBreakLevel;
    public int afterAddLevel;
    public int beforeHp;
    public int afterHp;
    public int beforeAttack;
    public int afterAttack;
    public int beforeDefense;
    public int afterDefense;
    public int afterUnitGrowthPoint;
    public int afterVirtualMoney;
    public int afterMedal;
}
