/*
 * Item product in a shop list, priced as an int with a separate price type, with canBuyLeft and
 * globalCanBuyLeft counts.
 */
using System;
using UnityEngine;

[Serializable]
public class ProductListItemModel : ScriptableObject
{
    public string productId;
    public string title;
    public string description;
    public string imgName;
    public int imgType;
    public int dataId;
    public int price;
    public int priceType;
    public int canBuyLeft;
    public int globalCanBuyLeft;
    public int purchaseTimeLeft;
    public int presentBoxSlotCount;
}
