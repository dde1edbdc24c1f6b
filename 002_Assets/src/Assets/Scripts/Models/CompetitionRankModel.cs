/*
 * Holds one ranking row: rank, distance, total distance, combo, and the user's data and leader
 * unit.
 */
using System;
using UnityEngine;

[Serializable]
public class CompetitionRankModel : ScriptableObject
{
    public int rank;
    public int distance;
    public int totalDistance;
    public int combo;
    public UserDataModel userData;
    public PartyUnitModel leaderUnit;
}
