/*
 * One super skill rank-and-level row with its experience value.
 */
using System;
using UnityEngine;

[Serializable]
public class SuperSkillLevelMstModel : ScriptableObject
{
    public int rank;
    public int level;
    public int exp;
}
