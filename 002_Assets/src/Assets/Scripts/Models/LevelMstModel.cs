/*
 * Holds one master row of rank, level and exp integers.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelMstModel : ScriptableObject
{
    public int rank;
    public int level;
    public int exp;
}
