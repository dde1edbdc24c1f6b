/*
 * Tower ranking row: user, leader unit and rank.
 */
using System;
using UnityEngine;

[Serializable]
public class TowerRankingDataModel : ScriptableObject
{
    public UserDataModel userData;
    public PartyUnitModel leaderUnit;
    public int rank;
}
