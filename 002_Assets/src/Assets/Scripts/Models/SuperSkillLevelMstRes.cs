/*
 * Response wrapping the super skill level table.
 */
using System;

[Serializable]
public class SuperSkillLevelMstRes : BaseMsgPackDataRes
{
    public SuperSkillLevelMstListModel superSkillLevelMst;
}
