/*
 * Response with only the PvP battle page data.
 */
using System;

[Serializable]
public class PvpBattlePageListRes : BaseMsgPackDataRes
{
    public PvpBattleListModel battlePageData;
}
