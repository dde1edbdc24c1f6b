/*
 * Groups user data, unit data, an event flag and a unit story record.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitPowerUpDetailModel : ScriptableObject
{
    public UserDataModel user;
    public UnitSimpleModel unitData;
    public bool eventOccurred;
    public UnitStoryMstModel unitStoryMst;
}
