/*
 * Response wrapping the unit level table.
 */
using System;

[Serializable]
public class UnitLevelMstRes : BaseMsgPackDataRes
{
    public LevelMstListModel unitLevelMst;
}
