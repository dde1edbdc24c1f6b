using System;

[Serializable]
public class PvpRivalListRes : BaseMsgPackDataRes
{
    public PvpRivalListModel rivalPageData;
}
