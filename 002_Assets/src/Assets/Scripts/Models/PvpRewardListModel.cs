/*
 * List of PvP ranking reward tiers.
 */
using System;
using UnityEngine;

[Serializable]
public class PvpRewardListModel : ScriptableObject
{
    public PvpRewardDataModel[] rankingRewardList;
}
