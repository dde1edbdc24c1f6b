/*
 * Tower stage page: user, reset time, tower and user stage data, stage entries, stage rewards and
 * boss info.
 */
using System;
using UnityEngine;

[Serializable]
public class TowerStageDataModel : ScriptableObject
{
    public UserDataModel userData;
    public string resetTimeLeft;
    public TowerSelectionDataModel towerData;
    public TowerUserStageDataModel userStageData;
    public TowerStageDataListModel[] towerStageDataList;
    public TowerRewardDataModel[] towerStageRewardList;
    public BossInfoModel[] bossInfoList;
}
