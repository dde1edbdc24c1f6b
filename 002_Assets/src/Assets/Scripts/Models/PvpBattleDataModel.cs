/*
 * One PvP opponent entry: user, leader unit, points and cooldown flag.
 */
using System;
using UnityEngine;

[Serializable]
public class PvpBattleDataModel : ScriptableObject
{
    public UserDataModel userData;
    public PartyUnitModel leaderUnit;
    public int point;
    public bool coolDown;
}
