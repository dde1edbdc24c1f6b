/*
 * Serialized party: id, name, unit array and three int counters, with Clone to copy it.
 */
using System;
using UnityEngine;

[Serializable]
public class PartyModel : ScriptableObject
{
    public int partyDataId;
    public string partyName;
    public PartyUnitModel[] partyUnit;
    public int partyChanged;
    public int leaderChanged;
    public int saveBattle;

    /// <summary>
    /// Builds a separate ScriptableObject with CreateInstance and copies each field; the unit array
    /// goes through PartyUnitModel.CloneAll instead of being assigned.
    /// </summary>
    public PartyModel Clone()
    {
        PartyModel m = CreateInstance<PartyModel>();
        m.partyDataId = partyDataId;
        m.partyName = partyName;
        m.partyChanged = partyChanged;
        m.leaderChanged = leaderChanged;
        m.saveBattle = saveBattle;
        m.partyUnit = PartyUnitModel.CloneAll(partyUnit);
        return m;
    }
}
