/*
 * Data for a PvP match: both users, points, rank, key recovery time, refill cost, and attack and
 * defense parties.
 */
using System;
using UnityEngine;

[Serializable]
public class PvpAttackDefenseModel : ScriptableObject
{
    public UserDataModel userData;
    public UserDataModel targetUserData;
    public int point;
    public int rank;
    public int targetPoint;
    public float pvpKeyRecoverSecond;
    public int refillPvpKeyCoinCost;
    public PvpPartyModel attackParty;
    public PvpPartyModel defenseParty;
}
