/*
 * Shop top state: enable flag and message, currency counts, current and max pairs for stamina,
 * unit and materia capacity, expand and recovery costs, present box space left, and three product
 * lists.
 */
using System;
using UnityEngine;

[Serializable]
public class ShopTopModel : ScriptableObject
{
    public bool shopEnable;
    public string message;
    public int summonStoneNum;
    public int goldNum;
    public int stamina;
    public int staminaMax;
    public int maxUnit;
    public int maxUnitMax;
    public int maxMateria;
    public int maxMateriaMax;
    public int unitExpandCost;
    public int materiaExpandCost;
    public int recoverySummonStoneCost;
    public int presentBoxSpaceLeft;
    public ProductListModel[] productList;
    public ProductListModel[] goldPurchaseList;
    public ProductListItemModel[] itemPurchaseList;
}
