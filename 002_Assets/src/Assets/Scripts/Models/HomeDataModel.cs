/*
 * Holds home data: rank, next story field and world ids, stamina maximum, a serif text with its
 * character image, and counts for info, presents, friends and mission presents.
 */
using System;
using UnityEngine;

[Serializable]
public class HomeDataModel : ScriptableObject
{
    public int rank;
    public int nextStoryFieldId;
    public int nextStoryWorldId;
    public int staminaMax;
    public string homeSerifText;
    public string homeSerifCharaImg;
    public int infoNewNum;
    public int presentNumOnCircle;
    public int friendNumOnCircle;
    public int missionPresentNum;
}
