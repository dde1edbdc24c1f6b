/*
 * The units of one friend party in the battle data.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleFriendPartyModel : ScriptableObject
{
    public PartyUnitDetailModel[] friendUnit;
}
