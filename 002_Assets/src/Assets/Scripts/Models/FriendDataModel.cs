/*
 * Holds one friend entry: user data, leader unit data, a last online string and an isDisable flag.
 */
using System;
using UnityEngine;

[Serializable]
public class FriendDataModel : ScriptableObject
{
    public UserDataModel userData;
    public UnitSimpleModel leaderUnitData;
    public string lastOnline;
    public bool isDisable;
}
