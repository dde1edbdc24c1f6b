/*
 * Pairs an achievement id with a capture time, using snake_case field names.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleAchievementSendModel : ScriptableObject
{
    public int achievement_id;
    public int capture_time;
}
