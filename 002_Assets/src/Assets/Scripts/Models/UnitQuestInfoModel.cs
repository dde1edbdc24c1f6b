/*
 * Holds a quest title and an area name for a unit.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitQuestInfoModel : ScriptableObject
{
    public string title;
    public string areaName;
}
