/*
 * One reward item: type, id, name and quantity.
 */
using System;
using UnityEngine;

[Serializable]
public class PvpRewardItemModel : ScriptableObject
{
    public int dataType;
    public int dataId;
    public string name;
    public int quantity;
}
