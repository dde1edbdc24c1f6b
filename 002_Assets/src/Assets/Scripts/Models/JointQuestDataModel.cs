/*
 * Summary of one joint quest: id, name, end date, gate key counts with a maximum and remaining
 * time, the player's distance and ranking, the main display item and target distance entries.
 */
using System;
using UnityEngine;

[Serializable]
public class JointQuestDataModel : ScriptableObject
{
    public int jointQuestId;
    public string jointQuestName;
    public string endDate;
    public int useGateKey;
    public int userGateKey;
    public int gateKeyMax;
    public string gateKeyRemainingTime;
    public int userDistance;
    public int userRanking;
    public CompetitionQuestDistanceItemModel mainDisplayItem;
    public CompetitionQuestTargetDistanceModel[] targetDistance;
}
