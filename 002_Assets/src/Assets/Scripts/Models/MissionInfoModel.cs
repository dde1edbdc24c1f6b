/*
 * Holds one mission set: event id, display and end dates, mission level, current and next mission
 * lists, and the completion rewards.
 */
using System;
using UnityEngine;

[Serializable]
public class MissionInfoModel : ScriptableObject
{
    public int eventId;
    public string dispDate;
    public string endDate;
    public int missionLevel;
    public MissionDataModel[] missionDataList;
    public MissionDataModel[] nextMissionDataList;
    public MissionRewardModel[] compRewardList;
}
