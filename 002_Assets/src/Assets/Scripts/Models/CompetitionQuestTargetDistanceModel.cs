/*
 * Pairs one distance with the array of items listed for it.
 */
using System;
using UnityEngine;

[Serializable]
public class CompetitionQuestTargetDistanceModel : ScriptableObject
{
    public int distance;
    public CompetitionQuestDistanceItemModel[] distanceItem;
}
