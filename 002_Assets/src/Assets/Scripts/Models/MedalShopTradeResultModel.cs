/*
 * Holds a medal shop trade result: the added unit, user data and an info string.
 */
using System;
using UnityEngine;

[Serializable]
public class MedalShopTradeResultModel : ScriptableObject
{
    public UnitSimpleModel addUnitDetail;
    public UserDataModel userData;
    public string info;
}
