/*
 * Holds an event's title and link as two strings.
 */
using System;
using UnityEngine;

[Serializable]
public class EventInfoModel : ScriptableObject
{
    public string title;
    public string link;
}
