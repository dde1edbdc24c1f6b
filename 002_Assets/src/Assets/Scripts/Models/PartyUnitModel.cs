/*
 * Holds one party slot's unit as a flat set of ids, stats, master fields and skill texts. Clone
 * and CloneAll copy slots one at a time, and updateData refills one slot from a
 * PartyEditRuntimeModel, leaving any field it does not set as it was.
 */
using System;
using UnityEngine;

[Serializable]
public class PartyUnitModel : ScriptableObject
{
    public int partyDetailDataId;
    public int unitDataId;
    public int unitMstId;
    public int unitOrder;
    /// <summary>
    /// Stored as an int, 1 or 0 as updateData writes it, unlike the bool used in
    /// PartyUnitDetailModel.
    /// </summary>
    public int isLeaderUnit;
    public int isPartnerUnit;
    public string name;
    public string shortName;
    public string teamName;
    public string jobName;
    public string assetName;
    public string img;
    public int unitUniqueId;
    public int unitLevel;
    public int limitBreakLevel;
    public int rarity;
    public int attribute;
    public int battleType;
    public int jobType;
    public int moveType;
    public int evolutionLevel;
    public int deckCost;
    public int hp;
    public int attack;
    public int defense;
    public int originUnitLevel;
    public int originHp;
    public int originAttack;
    public int originDefense;
    public bool isCorrected;
    public string leaderSkillName;
    public string leaderSkillStatement;
    public string superSkillName;
    public string superSkillStatement;
    public string unitSkillMstName1;
    public string unitSkillMstStatement1;
    public string unitSkillMstName2;
    public string unitSkillMstStatement2;
    public UnitStatusMstModel unitStatusMst;

    /// <summary>
    /// Copies by reflection every public instance field declared on PartyUnitModel itself, so a new
    /// public field here is copied with no change to this method; each value is assigned as it is,
    /// so objects the fields refer to are shared with the original, not duplicated.
    /// </summary>
    public PartyUnitModel Clone()
    {
        PartyUnitModel m = CreateInstance<PartyUnitModel>();
        foreach (System.Reflection.FieldInfo f in typeof(PartyUnitModel).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly))
        {
            f.SetValue(m, f.GetValue(this));
        }
        return m;
    }

    /// <summary>
    /// Returns null for null input; otherwise returns an array of the same length in which null
    /// slots stay null and every other unit is cloned, e.g. {a, null} gives {copy of a, null}.
    /// </summary>
    public static PartyUnitModel[] CloneAll(PartyUnitModel[] units)
    {
        if (units == null)
        {
            return null;
        }
        PartyUnitModel[] copy = new PartyUnitModel[units.Length];
        for (int i = 0; i < units.Length; i++)
        {
            copy[i] = units[i] == null ? null : units[i].Clone();
        }
        return copy;
    }

    // puts the unit chosen on the edit page into this slot
    public void updateData(PartyEditRuntimeModel model, bool isFirstUnit)
    {
        // Needs model and model.UnitModel to be non-null, or the next line throws a
        // NullReferenceException.
        UnitSimpleModel u = model.UnitModel;
        // Stats come from the materia-effected data only when it exists and its hp is above 0;
        // e.g. effected hp 0 with base hp 1200 gives hp 1200, with the base attack and defense.
        UnitSimpleModel status = u.materiaEffectedUnitData != null && u.materiaEffectedUnitData.hp > 0 ? u.materiaEffectedUnitData : u;
        unitMstId = u.unitMstId;
        unitDataId = u.unitDataId;
        unitLevel = u.unitLevel;
        limitBreakLevel = u.limitBreakLevel;
        hp = status.hp;
        attack = status.attack;
        defense = status.defense;
        unitStatusMst = u.unitStatusMst;
        UnitMstModel mst = u.unitMst;
        // When unitMst is null, every master-derived field below keeps the value it held before
        // this call.
        if (mst != null)
        {
            unitUniqueId = mst.unitUniqueId;
            name = mst.name;
            shortName = mst.shortName;
            teamName = mst.teamName;
            jobName = mst.jobName;
            assetName = mst.assetName;
            img = mst.img;
            attribute = mst.attribute;
            rarity = mst.rarity;
            deckCost = mst.deckCost;
            battleType = mst.battleType;
            jobType = mst.jobType;
            moveType = mst.moveType;
            evolutionLevel = mst.evolutionLevel;
            if (mst.leaderSkill != null)
            {
                leaderSkillName = mst.leaderSkill.name;
                leaderSkillStatement = mst.leaderSkill.statement;
            }
            else
            {
                leaderSkillName = string.Empty;
                leaderSkillStatement = string.Empty;
            }
        }
        // Parsed as (isFirstUnit || model.IsLeader) ? 1 : 0, so the first slot is always flagged
        // leader; partyDetailDataId, unitOrder, isPartnerUnit, the origin stats and the skill
        // texts other than the leader skill are not set in this method.
        isLeaderUnit = isFirstUnit || model.IsLeader ? 1 : 0;
    }
}
