/*
 * Holds an optional enemy's master id, name and category, its appear probability as a float, and
 * its battle parameters.
 */
using System;
using UnityEngine;

/// <summary>ウェーブに確率で加わる敵(enemyMstId が 0 なら無し)</summary>
[Serializable]
public class OptionalEnemy : ScriptableObject
{
    public int enemyMstId;
    public string name;
    public string category;
    public float appearProbability;
    public BattleUnitParameter parameter;
}
