/*
 * Response carrying an array of DayQuestDataModel beside the inherited header and maintenance
 * fields.
 */
using System;

[Serializable]
public class DayQuestListRes : BaseMsgPackDataRes
{
    public DayQuestDataModel[] dayQuestList;
}
