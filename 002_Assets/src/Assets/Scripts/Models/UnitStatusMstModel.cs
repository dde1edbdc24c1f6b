/*
 * Holds a unit's level limits, a growth factor, and default, max and added values for HP, attack
 * and defense, with no logic.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitStatusMstModel : ScriptableObject
{
    public int defaultMaxLevel;
    public int addLevel;
    public int limitBreakLimit;
    public int growthLimitLevel;
    public double growthFactor;
    public int defaultHp;
    public int maxHp;
    public int addHp;
    public int defaultAttack;
    public int maxAttack;
    public int addAttack;
    public int defaultDefense;
    public int maxDefense;
    public int addDefense;
}
