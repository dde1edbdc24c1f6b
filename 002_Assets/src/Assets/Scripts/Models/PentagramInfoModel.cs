/*
 * Declares an empty nested UnitTeamModel class and no fields of its own.
 */
using System;
using UnityEngine;

[Serializable]
public class PentagramInfoModel : ScriptableObject
{
    public class UnitTeamModel
    {
    }
}
