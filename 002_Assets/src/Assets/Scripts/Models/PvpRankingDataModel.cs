/*
 * One ranking row: user, leader unit, rank and points.
 */
using System;
using UnityEngine;

[Serializable]
public class PvpRankingDataModel : ScriptableObject
{
    public UserDataModel userData;
    public PartyUnitModel leaderUnit;
    public int rank;
    public int point;
}
