/*
 * Holds an isPresentBoxMaxLimit flag and three mission arrays: normal, daily and event.
 */
using System;
using UnityEngine;

[Serializable]
public class MissionListModel : ScriptableObject
{
    public bool isPresentBoxMaxLimit;
    public MissionInfoModel[] normalMission;
    public MissionInfoModel[] dailyMission;
    public MissionInfoModel[] eventMission;
}
