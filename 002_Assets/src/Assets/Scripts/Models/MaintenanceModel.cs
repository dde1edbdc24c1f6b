/*
 * Holds a maintenance message, its shown start and end times, and a DaldatraAppsModel array.
 */
using System;
using UnityEngine;

[Serializable]
public class MaintenanceModel : ScriptableObject
{
    public string message;
    public string dispStartTime;
    public string dispEndTime;
    public DaldatraAppsModel[] daldatraApps;
}
