using System;

[Serializable]
public class PvpRankingListRes : BaseMsgPackDataRes
{
    public PvpRankingListModel rankingPageData;
}
