/*
 * One ability entry: ids, name, statement, image, AP cost, an area with x and y position, a
 * status, and its condition list.
 */
using System;
using UnityEngine;

[Serializable]
public class UserAbilityDetailModel : ScriptableObject
{
    public int userAbilityDataId;
    public int abilityMstId;
    public string abilityName;
    public string abilityStatement;
    public string abilityImg;
    public int abilityCostAp;
    public int area;
    public int positionx;
    public int positiony;
    public int status;
    public AbilityConditionDetailModel[] abilityConditionList;
}
