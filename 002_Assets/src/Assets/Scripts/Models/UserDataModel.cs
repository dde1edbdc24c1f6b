/*
 * Flat record of one user's profile and counters. It holds name and comment, level and experience,
 * stamina with its recovery settings, several currencies, capacity limits, keys and points,
 * progress ids and tutorial step. Nested records carry the app version and ban data. It has no
 * logic; AccountManager.SetUserData stores a replacement into the DataBase.
 */
using System;
using UnityEngine;

[Serializable]
public class UserDataModel : ScriptableObject
{
    public int uid;
    public string name;
    public string comment;
    public int inviteId;
    public int level;
    public int exp;
    public PlayerParameterMstModel playerParameterMst;
    public int stamina;
    public int staminaMax;
    public int staminaRecoveryVal;
    public int staminaRecoveryCost;
    public int staminaRecoveryIntervalSec;
    public int elapsedSecond;
    public int coin;
    public int virtualMoney;
    public int medal;
    public int gachaPoint;
    public int unitGrowthPoint;
    public int ap;
    public int deckCost;
    public int maxFriend;
    public int unitCount;
    public int maxUnit;
    public int maxMateria;
    public int pvpKey;
    public int gateKey;
    public int pvpPoint;
    public int chapterId;
    public int questId;
    public int tutorialStep;
    public bool onEvent;
    public string updateDate;
    public AppVersionModel appVersion;
    public BanUserDataModel banUserData;
}
