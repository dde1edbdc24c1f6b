/*
 * Holds mission master data: mission id, event id, level, name and description.
 */
using System;
using UnityEngine;

[Serializable]
public class MissionMstModel : ScriptableObject
{
    public int missionId;
    public int eventId;
    public int missionLevel;
    public string missionName;
    public string description;
}
