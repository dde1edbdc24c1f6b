/*
 * Response carrying one CompetitionTopModel beside the inherited header and maintenance fields.
 */
using System;

[Serializable]
public class CompetitionTopListRes : BaseMsgPackDataRes
{
    public CompetitionTopModel competitionTopList;
}
