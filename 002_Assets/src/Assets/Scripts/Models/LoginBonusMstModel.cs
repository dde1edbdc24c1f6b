/*
 * Holds one login bonus master row: id, title, sheet and step, and reward type, name and count.
 */
using System;
using UnityEngine;

[Serializable]
public class LoginBonusMstModel : ScriptableObject
{
    public int mstId;
    public string title;
    public int sheet;
    public int step;
    public int rewardType;
    public string rewardName;
    public int rewardNum;
}
