/*
 * Holds player info: user data, leader unit, attribute details, an otherPlayerInfo flag, last
 * online and creation date strings, and the exp needed for the next level, max combo and max
 * damage.
 */
using System;
using UnityEngine;

[Serializable]
public class MenuPlayerinfoModel : ScriptableObject
{
    public UserDataModel userData;
    public UnitSimpleModel leaderUnitData;
    public UserAttributeDetailModel[] userAttributeData;
    public bool otherPlayerInfo;
    public string lastOnline;
    public string userCreateDate;
    public int expNeededNext;
    public int maxCombo;
    public int maxDamage;
}
