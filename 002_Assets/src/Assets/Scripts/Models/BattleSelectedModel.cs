/*
 * The battle the player chose, shared through the DataBase. Get creates and stores an empty
 * instance when none exists, so callers never get null. BattlePagePretask builds its request URL
 * from battleType and the matching ids: mass, quest and step, joint partners, enemy uid or tower
 * fields.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleSelectedModel : ScriptableObject
{
    public enum ConversationState
    {
        Before,
        After
    }

    public BattleType battleType;
    public int worldId;
    public int fieldId;
    public int areaId;
    public string areaName;
    public int massId;
    public int questId;
    public int questStepId;
    public int questStepStatus;
    public int partyDataId;
    public int selectedIndex;
    public bool IsBanner;
    public bool IsReturn;
    public bool IsPendingBattle;
    public ConversationState conversationState;
    public int enemyUid;
    public int jointQuestId;
    public JointPartnerPartyDataModel jointPartnerParty1;
    public JointPartnerPartyDataModel jointPartnerParty2;
    public QuestStepDataModel stapData;
    public int towerMstId;
    public int towerDifficulty;
    public int towerStageNum;

    public static BattleSelectedModel Get()
    {
        var m = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
        if (m == null)
        {
            m = ScriptableObject.CreateInstance<BattleSelectedModel>();
            Singleton<DataBase>.Instance.SetModel<BattleSelectedModel>(m);
        }
        return m;
    }
}
