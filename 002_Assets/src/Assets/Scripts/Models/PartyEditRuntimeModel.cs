/*
 * State for party editing: edit mode, selected slot, leader and last-unit flags, references to a
 * PartyModel, PvpPartyModel and JointPartyModel, and the current unit.
 */
using System;
using UnityEngine;

[Serializable]
public class PartyEditRuntimeModel : ScriptableObject
{
    public int editMode;
    public int SelectUnitIndex;
    public bool IsLeader;
    public bool IsLastUnit;
    public bool IsLastAtkUnit;
    public bool IsLastDefUnit;
    public PartyModel CurrentPartyModel;
    public PvpPartyModel CurrentPvpPartyModel;
    public JointPartyModel CurrentJointPartyModel;
    public PartyUnitModel CurrentUnitModel;
    public UnitSimpleModel UnitModel;
}
