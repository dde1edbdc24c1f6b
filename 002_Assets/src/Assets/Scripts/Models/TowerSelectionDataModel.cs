/*
 * Tower id and name, with reward and clear reward lists as jagged arrays.
 */
using System;
using UnityEngine;

[Serializable]
public class TowerSelectionDataModel : ScriptableObject
{
    public int towerMstId;
    public string towerName;
    public TowerRewardDataModel[][] rewardList;
    public TowerRewardDataModel[][] clearRewardList;
}
