/*
 * Holds one story entry: quest id, quest name, subtitle and an integer quest status.
 */
using System;
using UnityEngine;

[Serializable]
public class ChapterStoryModel : ScriptableObject
{
    public int questId;
    public string questName;
    public string subtitle;
    public int questStatus;
}
