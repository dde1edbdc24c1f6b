/*
 * Holds a skill master id with a unit name and a skill name.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitUnlockSkillModel : ScriptableObject
{
    public int skillMstId;
    public string unitName;
    public string name;
}
