/*
 * Response carrying an array of CompetitionQuestDataModel beside the inherited header and
 * maintenance fields.
 */
using System;

[Serializable]
public class CompetitionQuestListRes : BaseMsgPackDataRes
{
    public CompetitionQuestDataModel[] competitionQuestList;
}
