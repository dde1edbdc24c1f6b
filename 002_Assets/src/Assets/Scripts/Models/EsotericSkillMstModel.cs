/*
 * Serialized description of an esoteric skill: text, rank, level cap, next-level experience and a
 * max-level flag.
 */
using System;
using UnityEngine;

[Serializable]
public class EsotericSkillMstModel : ScriptableObject
{
    public string name;
    public string statement;
    public int esotericSkillRank;
    public int maxLevel;
    public int nextExp;
    public bool isMaxLevel;
}
