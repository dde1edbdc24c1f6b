/*
 * Holds a partner entry: user data, leader unit, an isFriend flag, last online time and the battle
 * gacha points taken.
 */
using System;
using UnityEngine;

[Serializable]
public class PartnerDataModel : ScriptableObject
{
    public UserDataModel userData;
    public PartyUnitModel leaderUnit;
    public bool isFriend;
    public string lastOnline;
    public int takeBattleGachaPoint;
}
