/*
 * Pairs a UnitLimitBreakInfoModel with a UnitSimpleModel for the unit.
 */
using System;
using UnityEngine;

[Serializable]
public class LimitBreakResultModel : ScriptableObject
{
    public UnitLimitBreakInfoModel limitBreakInfo;
    public UnitSimpleModel unitData;
}
