/*
 * Response wrapping realtime ranking data.
 */
using System;

[Serializable]
public class RealtimeRankingRes : BaseMsgPackDataRes
{
    public RealtimeRankingModel realtimeRanking;
}
