/*
 * Holds one competition quest's data: id and name, end date and seconds left, gate key counts,
 * maximum and remaining time, the user's distance and ranking, a main display item, and target
 * distances that each list their own items.
 */
using System;
using UnityEngine;

[Serializable]
public class CompetitionQuestDataModel : ScriptableObject
{
    public int competitionQuestId;
    public string competitionQuestName;
    public string endDate;
    public int secondLeft;
    public int useGateKey;
    public int userGateKey;
    public int gateKeyMax;
    public string gateKeyRemainingTime;
    public int userDistance;
    public int userRanking;
    public CompetitionQuestDistanceItemModel mainDisplayItem;
    public CompetitionQuestTargetDistanceModel[] targetDistance;
}
