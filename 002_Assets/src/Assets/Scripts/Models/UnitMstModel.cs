/*
 * Plain data record for one unit's master entry, with no logic of its own. It holds identifiers,
 * display text and asset names, and integer codes for rarity, attribute, battle, job and move
 * types. It also holds evolution levels and targets, deck cost, six status-ailment resistances and
 * four flags. Nested records carry quest info, status table, leader, super and esoteric skills,
 * two unit skills, sell info, limit-break info and an array of evolution materials.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitMstModel : ScriptableObject
{
    public int unitMstId;
    public int unitUniqueId;
    public string name;
    public string shortName;
    public string teamName;
    public string jobName;
    public string img;
    public string assetName;
    public string flavorText;
    public int rarity;
    public int attribute;
    public int battleType;
    public int jobType;
    public int moveType;
    public int evolutionLevel;
    public int evolutionableLevel;
    public int evolutionUnitId;
    public int majorCharacter;
    public int uniqueUnitMinRarity;
    public int deckCost;
    public int unitLevelRank;
    public int poisonResistance;
    public int paralysisResistance;
    public int petrifactionResistance;
    public int silenceResistance;
    public int darknessResistance;
    public int curseResistance;
    public bool isNew;
    public bool isPresent;
    public bool isLimitBreak;
    public bool isFoundQuest;
    public UnitQuestInfoModel questInfo;
    public UnitStatusMstModel unitStatusMst;
    public UnitLeaderSkillMst leaderSkill;
    public SuperSkillMstModel superSkillMst;
    public EsotericSkillMstModel esotericSkillMst;
    public UnitSkillMstModel unitSkill1;
    public UnitSkillMstModel unitSkill2;
    public UnitSellInfoModel sellInfo;
    public UnitLimitBreakInfoModel limitBreakInfo;
    public UnitEvolutionMaterialDataModel[] unitLostEvolutionMaterial;
}
