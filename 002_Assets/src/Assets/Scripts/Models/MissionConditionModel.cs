/*
 * Holds a mission condition as a single integer status.
 */
using System;
using UnityEngine;

[Serializable]
public class MissionConditionModel : ScriptableObject
{
    public int status;
}
