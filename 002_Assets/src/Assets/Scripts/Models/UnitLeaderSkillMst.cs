/*
 * Leader skill name and statement.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitLeaderSkillMst : ScriptableObject
{
    public string name;
    public string statement;
}
