/*
 * Rival opponents, with a static index lookup that PvpBattleListModel also uses.
 */
using System;
using UnityEngine;

[Serializable]
public class PvpRivalListModel : ScriptableObject
{
    public PvpBattleDataModel[] userList;

    public PvpBattleDataModel GetVisibleItem(int index)
    {
        return GetVisibleItem(userList, index);
    }

    // the lists show only entries with a real user (uid != 0)
    public static PvpBattleDataModel GetVisibleItem(PvpBattleDataModel[] list, int index)
    {
        if (list == null || index < 0)
        {
            return null;
        }
        // Skipped entries (null, no userData, uid 0) never reach the decrement, so with uids [5,
        // 0, 7] index 1 returns the uid 7 entry.
        foreach (PvpBattleDataModel d in list)
        {
            if (d == null || d.userData == null || d.userData.uid == 0)
            {
                continue;
            }
            if (index-- == 0)
            {
                return d;
            }
        }
        return null;
    }
}
