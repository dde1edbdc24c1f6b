/*
 * Super skill description: text, rank, level cap, next-level experience and max-level flag.
 */
using System;
using UnityEngine;

[Serializable]
public class SuperSkillMstModel : ScriptableObject
{
    public string name;
    public string statement;
    public int superSkillRank;
    public int maxLevel;
    public int nextExp;
    public bool isMaxLevel;
}
