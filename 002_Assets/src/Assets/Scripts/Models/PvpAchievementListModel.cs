/*
 * List of PvP point achievements.
 */
using System;
using UnityEngine;

[Serializable]
public class PvpAchievementListModel : ScriptableObject
{
    public PvpAchievementDataModel[] pointAchievement;
}
