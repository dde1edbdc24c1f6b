/*
 * Holds a login bonus result: a processed flag, today's and the next bonus, the full bonus list,
 * and today's special rewards.
 */
using System;
using UnityEngine;

[Serializable]
public class LoginBonusResultModel : ScriptableObject
{
    public bool processed;
    public LoginBonusMstModel loginBonusToday;
    public LoginBonusMstModel loginBonusNext;
    public LoginBonusMstModel[] loginBonusList;
    public LoginBonusMstModel[] loginSpecialRewardToday;
}
