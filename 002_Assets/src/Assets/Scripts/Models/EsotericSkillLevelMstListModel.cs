/*
 * Esoteric-skill level master list. The lookup scans it in order and returns the exp of the first
 * entry matching both rank and level. A null list or no match returns 0.
 */
using System;
using UnityEngine;

[Serializable]
public class EsotericSkillLevelMstListModel : ScriptableObject
{
    public EsotericSkillLevelMstModel[] esotericSkillLevelMstList;

    public int GetExpByRankEsotericSkillLevel(int rank, int level)
    {
        if (esotericSkillLevelMstList != null)
        {
            foreach (EsotericSkillLevelMstModel m in esotericSkillLevelMstList)
            {
                if (m.rank == rank && m.level == level)
                {
                    return m.exp;
                }
            }
        }
        return 0;
    }
}
