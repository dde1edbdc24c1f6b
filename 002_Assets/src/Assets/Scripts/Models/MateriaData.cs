/*
 * Serialized materia record: ids tying it to a master entry and a unit, display text, type and
 * status codes, stats, costs, sell info and list flags.
 */
using System;
using UnityEngine;

[Serializable]
public class MateriaData : ScriptableObject
{
    public int materiaDataId;
    public int materiaMstId;
    public int unitDataId;
    public string name;
    public string description;
    public string img;
    public int type;
    public int status;
    public int rarity;
    public int grade;
    public int level;
    public int maxLevel;
    public float val;
    public int probability;
    public int costGold;
    public int removeGoldCost;
    public int capableRank;
    public UnitSellPriceModel sellInfo;
    public bool isVisible = true;
    public bool duplicated;
    public int num;

    /// <summary>
    /// Casts the stored int straight to MaterialPageController.TYPE with no range check, so a value
    /// outside the enum yields an unnamed member.
    /// </summary>
    public MaterialPageController.TYPE eType
    {
        get { return (MaterialPageController.TYPE)type; }
    }
}
