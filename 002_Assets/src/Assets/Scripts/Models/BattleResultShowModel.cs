/*
 * Name and tip text of the enemy attacked last.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleResultShowModel : ScriptableObject
{
    public string lastAttackEnemyName;
    public string lastAttackEnemyTip;
}
