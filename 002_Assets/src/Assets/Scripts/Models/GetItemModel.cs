/*
 * Holds one item: drop item master id, item type and id, and a unit image.
 */
using System;
using UnityEngine;

[Serializable]
public class GetItemModel : ScriptableObject
{
    public int dropItemMstId;
    public int itemType;
    public int itemId;
    public string unitImg;
}
