/*
 * Shop product whose prices are strings, including original and locale price and currency, plus
 * point count and ribbon type.
 */
using System;
using UnityEngine;

[Serializable]
public class ProductListModel : ScriptableObject
{
    public string productId;
    public string title;
    public string description;
    public string imgName;
    public string spriteName;
    public int point;
    public string price;
    public string originalPrice;
    public string localePrice;
    public string localeCurrency;
    public int canBuyLeft;
    public int purchaseTimeLeft;
    public int ribbonType;
}
