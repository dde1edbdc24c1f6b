/*
 * Top users of the tower ranking.
 */
using System;
using UnityEngine;

[Serializable]
public class TowerRankingListModel : ScriptableObject
{
    public TowerRankingDataModel[] topUserList;
}
