/*
 * Story title data: quest type and name, title and subtitle.
 */
using System;
using UnityEngine;

[Serializable]
public class StoryMstModel : ScriptableObject
{
    public int questType;
    public string questName;
    public string title;
    public string subtitle;
}
