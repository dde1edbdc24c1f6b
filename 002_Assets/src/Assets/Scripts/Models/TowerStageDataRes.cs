/*
 * Response wrapping the user's tower stage data.
 */
using System;

[Serializable]
public class TowerStageDataRes : BaseMsgPackDataRes
{
    public TowerStageDataModel userTowerStageData;
}
