/*
 * Holds two arrays of CompetitionRankModel: a general ranking and an event ranking.
 */
using System;
using UnityEngine;

[Serializable]
public class CompetitionHomeRankingDataModel : ScriptableObject
{
    public CompetitionRankModel[] ranking;
    public CompetitionRankModel[] eventRanking;
}
