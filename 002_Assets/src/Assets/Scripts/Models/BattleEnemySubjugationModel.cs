/*
 * How many times one enemy, by id, was subjugated.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleEnemySubjugationModel : ScriptableObject
{
    public int enemyId;
    public int subjugationCount;
}
