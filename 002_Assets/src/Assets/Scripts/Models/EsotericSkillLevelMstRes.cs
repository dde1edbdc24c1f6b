/*
 * Response carrying one EsotericSkillLevelMstListModel beside the inherited header and maintenance
 * fields.
 */
using System;

[Serializable]
public class EsotericSkillLevelMstRes : BaseMsgPackDataRes
{
    public EsotericSkillLevelMstListModel esotericSkillLevelMst;
}
