/*
 * Full unit detail: names, images and flavor text, rarity, attribute, battle type, evolution and
 * level, deck cost, current hp, attack and defense beside their default values and default max
 * level, six status resistances, and name and statement pairs for leader, super, esoteric and two
 * unit skills.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitDetailModel : ScriptableObject
{
    public string name;
    public string teamName;
    public string jobName;
    public string img;
    public string assetName;
    public string flavorText;
    public int collectionSort;
    public int rarity;
    public int attribute;
    public int battleType;
    public int evolutionLevel;
    public int unitLevel;
    public int deckCost;
    public int hp;
    public int attack;
    public int defense;
    public int defaultMaxLevel;
    public int defaultHp;
    public int defaultAttack;
    public int defaultDefense;
    public int poisonResistance;
    public int paralysisResistance;
    public int petrifactionResistance;
    public int silenceResistance;
    public int darknessResistance;
    public int curseResistance;
    public string leaderSkillName;
    public string leaderSkillStatement;
    public string superSkillName;
    public string superSkillStatement;
    public string esotericSkillName;
    public string esotericSkillStatement;
    public string unitSkillName1;
    public string unitSkillStatement1;
    public string unitSkillName2;
    public string unitSkillStatement2;
}
