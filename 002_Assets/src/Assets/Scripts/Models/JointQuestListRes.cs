/*
 * Response carrying an array of JointQuestDataModel beside the inherited header and maintenance
 * fields.
 */
using System;

[Serializable]
public class JointQuestListRes : BaseMsgPackDataRes
{
    public JointQuestDataModel[] jointQuestList;
}
