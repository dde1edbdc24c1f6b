/*
 * Holds one ranking reward: rank and rank icon key, data type and id, name, quantity and unit
 * image.
 */
using System;
using UnityEngine;

[Serializable]
public class CompetitionRankingRewardModel : ScriptableObject
{
    public int rank;
    public int rankIconKey;
    public int dataType;
    public int dataId;
    public string name;
    public int quantity;
    public string unitImg;
}
