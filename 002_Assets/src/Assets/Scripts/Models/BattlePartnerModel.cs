/*
 * A partner entry: user data, leader unit and last-online text.
 */
using System;
using UnityEngine;

[Serializable]
public class BattlePartnerModel : ScriptableObject
{
    public UserDataModel userData;
    public PartyUnitModel leaderUnit;
    public string lastOnline;
}
