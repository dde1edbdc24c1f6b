/*
 * Response wrapping the tower selection list.
 */
using System;

[Serializable]
public class TowerSelectionListRes : BaseMsgPackDataRes
{
    public TowerSelectionListModel towerSelectionList;
}
