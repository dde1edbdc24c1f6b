/*
 * Wraps one CompetitionHomeRankingDataModel under the field rankingData.
 */
using System;
using UnityEngine;

[Serializable]
public class CompetitionHomeRankingModel : ScriptableObject
{
    public CompetitionHomeRankingDataModel rankingData;
}
