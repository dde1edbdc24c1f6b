/*
 * Holds a partner's user data, user distance and array of JointPartyModel parties.
 */
using System;
using UnityEngine;

[Serializable]
public class JointPartnerPartyDataModel : ScriptableObject
{
    public UserDataModel userData;
    public int userDistance;
    public JointPartyModel[] partyList;
}
