/*
 * Two PvP ranking arrays: top users and self entries.
 */
using System;
using UnityEngine;

[Serializable]
public class PvpRankingListModel : ScriptableObject
{
    public PvpRankingDataModel[] topUserList;
    public PvpRankingDataModel[] selfUserList;
}
