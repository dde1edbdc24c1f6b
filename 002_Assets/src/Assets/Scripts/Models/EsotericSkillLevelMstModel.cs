/*
 * One rank-and-level row of a table, holding the experience value for that pair.
 */
using System;
using UnityEngine;

[Serializable]
public class EsotericSkillLevelMstModel : ScriptableObject
{
    public int rank;
    public int level;
    public int exp;
}
