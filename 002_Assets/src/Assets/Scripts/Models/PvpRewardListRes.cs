using System;

[Serializable]
public class PvpRewardListRes : BaseMsgPackDataRes
{
    public PvpRewardListModel rewardPageData;
}
