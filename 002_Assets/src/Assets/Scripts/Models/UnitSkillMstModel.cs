/*
 * Holds a skill's name and its statement text.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitSkillMstModel : ScriptableObject
{
    public string name;
    public string statement;
}
