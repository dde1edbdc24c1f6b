/*
 * One reward entry: drop id, item type and id, unit image.
 */
using System;
using UnityEngine;

[Serializable]
public class RewardDataModel : ScriptableObject
{
    public int dropItemMstId;
    public int itemType;
    public int itemId;
    public string unitImg;
}
