using System;
using UnityEngine;

[Serializable]
public class BattleDataModel : ScriptableObject
{
    public long battleId;
    public int battleType;
    public int questId;
    public int questStepId;
    public string questName;
    public int massId;
    public int partyDataId;
    public int dayQuestId;
    public int dayQuestDifficulty;
    public int competitionQuestId;
    public int jointQuestId;
    public int towerMstId;
    public int towerDifficulty;
    public int towerStageNum;
    public int unitGainExp;
    public int strengthenPoint;
    public string bgmName;
    public string bgmCategory;
    public string stageName;
    public string stageCategory;
    public PartyUnitDetailModel[] partyUnit;
    public PartyUnitDetailModel[] enemyPartyUnit;
    public BattleFriendPartyModel[] friendParty;
    public BattleWaveModel[] wave;
    public BattleAchievementModel[] battleAchievement;
    public string bossBgmName;
    public bool canAutoBattle;
    public BattleSettingData setting;
    public UnitSkillCommand[] skill;
    public FriendDistanceModel[] friendDistance;
    public CompetitionQuestTargetDistanceModel[] distanceReward;

    // The server lists a party leader first; the client places the party from the back, so
    // the first partyUnitCount entries are reversed and any later ones (partners) keep their index.
    public static int GetClientUnitIndex(int index, int partyUnitCount = 3)
    {
        return index < partyUnitCount ? partyUnitCount - 1 - index : index;
    }
}
