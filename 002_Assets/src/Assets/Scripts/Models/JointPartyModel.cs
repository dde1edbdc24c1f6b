/*
 * Pairs a party data id with its array of PartyUnitModel units.
 */
using System;
using UnityEngine;

[Serializable]
public class JointPartyModel : ScriptableObject
{
    public int partyDataId;
    public PartyUnitModel[] partyUnit;
}
