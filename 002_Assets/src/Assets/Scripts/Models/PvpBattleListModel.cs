/*
 * PvP battle page data: own user, points, rank, key costs, opponents and previous week results.
 */
using System;
using UnityEngine;

[Serializable]
public class PvpBattleListModel : ScriptableObject
{
    public UserDataModel userData;
    public int point;
    public int rank;
    public float pvpKeyRecoverSecond;
    public int refillPvpKeyCoinCost;
    public int rematchGoldCost;
    public PvpBattleDataModel[] userList;
    public PvpRankingDataModel[] previousWeekResult;

    /// <summary>
    /// Delegates to PvpRivalListModel.GetVisibleItem, so indices skip the same entries as the rival
    /// list.
    /// </summary>
    public PvpBattleDataModel GetVisibleItem(int index)
    {
        return PvpRivalListModel.GetVisibleItem(userList, index);
    }
}
