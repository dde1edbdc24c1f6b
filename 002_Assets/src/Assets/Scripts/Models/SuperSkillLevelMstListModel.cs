/*
 * Super skill experience table of rank and level rows.
 */
using System;
using UnityEngine;

[Serializable]
public class SuperSkillLevelMstListModel : ScriptableObject
{
    public SuperSkillLevelMstModel[] superSkillLevelMstList;

    /// <summary>
    /// Returns the exp of the first row matching both rank and level, or 0 if the list is null or
    /// none match.
    /// </summary>
    public int GetExpByRankSuperSkillLevel(int rank, int level)
    {
        if (superSkillLevelMstList != null)
        {
            foreach (SuperSkillLevelMstModel m in superSkillLevelMstList)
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
