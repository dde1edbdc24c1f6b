/*
 * Response wrapping the flashback quest list as a ChapterListModel.
 */
using System;

[Serializable]
public class QuestFlashBackQuestListRes : BaseMsgPackDataRes
{
    public ChapterListModel questFlashBackQuestList;
}
