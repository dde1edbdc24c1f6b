/*
 * Serial event: id, name, begin and end dates as strings, display dates as ints.
 */
using System;
using UnityEngine;

[Serializable]
public class SerialEventDataModel : ScriptableObject
{
    public int eventId;
    public string eventName;
    public string beginDate;
    public string endDate;
    public int dispBeginDate;
    public int dispEndDate;
}
