/*
 * Describes one story quest: quest id, titles and names, an image, the user's quest state, and two
 * open conditions, each a type, a detail number and a quest name.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitStoryMstModel : ScriptableObject
{
    public int questId;
    public string title;
    public string worldName;
    public string areaName;
    public string unitImg;
    public int userQuestState;
    public int openConditionType1;
    public int openConditionDetail1;
    public string quest1ToClearName;
    public int openConditionType2;
    public int openConditionDetail2;
    public string quest2ToClearName;
}
