/*
 * Holds an optional enemy's master id, its exp and whether it was defeated.
 */
using System;
using UnityEngine;

[Serializable]
public class OptionalEmenyStatus : ScriptableObject
{
    public int enemyMstId;
    public int exp;
    public bool defeatOptionalEnemy;
}
