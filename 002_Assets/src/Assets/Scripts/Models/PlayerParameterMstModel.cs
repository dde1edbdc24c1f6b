/*
 * Holds one master row of max level, accumulated exp and next exp.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerParameterMstModel : ScriptableObject
{
    public int maxLevel;
    public int accumExp;
    public int nextExp;
}
