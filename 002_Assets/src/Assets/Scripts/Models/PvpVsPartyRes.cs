/*
 * Response with the user's party and the enemy defense party.
 */
using System;

[Serializable]
public class PvpVsPartyRes : BaseMsgPackDataRes
{
    public PvpPartyModel userParty;
    public PvpPartyModel enemyDefenseParty;
}
