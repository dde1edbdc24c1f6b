/*
 * Holds one reward tied to a distance: data type and id, name, quantity, unit image and the isGet
 * flag.
 */
using System;
using UnityEngine;

[Serializable]
public class CompetitionDistanceRewardModel : ScriptableObject
{
    public int distance;
    public int dataType;
    public int dataId;
    public string name;
    public int quantity;
    public string unitImg;
    public bool isGet;
}
