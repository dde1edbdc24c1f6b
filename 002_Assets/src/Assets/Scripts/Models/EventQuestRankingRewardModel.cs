/*
 * Holds one reward entry: item type and id, name, quantity, an integer percentage and a unit
 * image.
 */
using System;
using UnityEngine;

[Serializable]
public class EventQuestRankingRewardModel : ScriptableObject
{
    public int itemType;
    public int itemId;
    public string name;
    public int quantity;
    public int percentage;
    public string unitImg;
}
