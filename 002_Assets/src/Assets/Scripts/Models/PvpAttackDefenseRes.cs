/*
 * Response wrapping the attack and defense party data.
 */
using System;

[Serializable]
public class PvpAttackDefenseRes : BaseMsgPackDataRes
{
    public PvpAttackDefenseModel attackDefenseParty;
}
