/*
 * Experience table of LevelMstModel rows, looked up by rank and level.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelMstListModel : ScriptableObject
{
    public LevelMstModel[] levelMstList;

    /// <summary>
    /// Returns the exp of the first row matching both rank and level, or 0 when the list is null or
    /// nothing matches.
    /// </summary>
    public int GetExpByRankLevel(int rank, int level)
    {
        if (levelMstList != null)
        {
            foreach (LevelMstModel m in levelMstList)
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
