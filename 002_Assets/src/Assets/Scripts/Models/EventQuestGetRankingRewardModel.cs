/*
 * Holds a quest name and the user's ranking as an integer.
 */
using System;
using UnityEngine;

[Serializable]
public class EventQuestGetRankingRewardModel : ScriptableObject
{
    public string questName;
    public int userRanking;
}
