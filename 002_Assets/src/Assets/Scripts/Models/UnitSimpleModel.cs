/*
 * One owned unit: ids, name, level and experience, skill levels, computed stats, party and
 * protection flags, up to four materia entries and sell info. GetByUnitDataId finds a unit by its
 * data id in the UnitListModel stored in the DataBase singleton.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitSimpleModel : ScriptableObject
{
    public int unitDataId;
    public int unitMstId;
    public string name;
    public UnitMstModel unitMst;
    public UnitStatusMstModel unitStatusMst;
    /// <summary>
    /// Another record of the same type, so units can nest to any depth.
    /// </summary>
    public UnitSimpleModel materiaEffectedUnitData;
    public int unitLevel;
    public int unitExp;
    public int limitBreakLevel;
    public int unitSuperSkillLevel;
    public int unitSuperSkillExp;
    public int unitEsotericSkillLevel;
    public int unitEsotericSkillExp;
    public int hp;
    public int attack;
    public int defense;
    public int isLeader;
    public bool includeParty;
    public int protectUnitSkill1;
    public int protectUnitSkill2;
    public int materia;
    public int limitMateriaCount;
    public MateriaData materiaMst;
    public MateriaData materiaMst2;
    public MateriaData materiaMst3;
    public MateriaData materiaMst4;
    public UnitSellPriceModel sellInfo;
    public bool haveLevel;
    public bool haveGold;
    public bool haveMaterial;
    public string createDate;
    public string updateDate;
    /// <summary>
    /// Starts true on every new instance, so a unit counts as visible unless something clears the
    /// flag.
    /// </summary>
    public bool isVisible = true;

    /// <summary>
    /// Returns null when the DataBase holds no UnitListModel. Otherwise it returns whatever the
    /// list's own lookup gives for this id.
    /// </summary>
    public static UnitSimpleModel GetByUnitDataId(int unitDataId)
    {
        UnitListModel list = Singleton<DataBase>.Instance.GetModel<UnitListModel>();
        return list == null ? null : list.GetUnitByUnitDataId(unitDataId);
    }
}
