/*
 * One area of the map. AreaPagePretask queues each distinct, non-empty cityIcon as a bundle.
 */
using System;
using UnityEngine;

[Serializable]
public class AreaMapDataModel : ScriptableObject
{
    public int areaId;
    public string areaName;
    public string cityIcon;
    public int questNum;
    public int nextIconOnFlag;
    public NextAreaDataModel[] nextAreas;
}
