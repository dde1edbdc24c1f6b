/*
 * Mission response with two MissionListModel payloads and a reward receive result.
 */
using System;

[Serializable]
public class MissionDataRes : BaseMsgPackDataRes
{
    public MissionListModel topData;
    public MissionListModel user_mission;
    public MissionRewardReceiveModel rewardReceiveData;
}
