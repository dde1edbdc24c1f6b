/*
 * Ranking row; rank is stored as a string, ranking, score and combo as ints.
 */
using System;
using UnityEngine;

[Serializable]
public class RankingListModel : ScriptableObject
{
    public int uid;
    public string userName;
    public string unitImg;
    public string rank;
    public int ranking;
    public int score;
    public int combo;
}
