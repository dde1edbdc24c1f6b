/*
 * PvP party with the same fields and Clone steps as PartyModel.
 */
using System;
using UnityEngine;

[Serializable]
public class PvpPartyModel : ScriptableObject
{
    public int partyDataId;
    public string partyName;
    public PartyUnitModel[] partyUnit;
    public int partyChanged;
    public int leaderChanged;
    public int saveBattle;

    /// <summary>
    /// Creates a new instance via CreateInstance, copies each field, and hands the unit array to
    /// PartyUnitModel.CloneAll.
    /// </summary>
    public PvpPartyModel Clone()
    {
        PvpPartyModel m = CreateInstance<PvpPartyModel>();
        m.partyDataId = partyDataId;
        m.partyName = partyName;
        m.partyChanged = partyChanged;
        m.leaderChanged = leaderChanged;
        m.saveBattle = saveBattle;
        m.partyUnit = PartyUnitModel.CloneAll(partyUnit);
        return m;
    }
}
