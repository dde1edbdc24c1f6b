/*
 * Holds one item's type, id, unit image and a wasObtained flag.
 */
using System;
using UnityEngine;

[Serializable]
public class CompetitionQuestDistanceItemModel : ScriptableObject
{
    public int itemType;
    public int itemId;
    public string unitImg;
    public bool wasObtained;
}
