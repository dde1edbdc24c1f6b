/*
 * Response carrying an array of quests.
 */
using System;

[Serializable]
public class QuestListRes : BaseMsgPackDataRes
{
    public QuestDataModel[] questList;
}
