using System;

/// <summary>
/// Response wrapping tower ranking page data.
/// </summary>
[Serializable]
public class TowerRankingListRes : BaseMsgPackDataRes
{
    public TowerRankingListModel rankingPageData;
}
