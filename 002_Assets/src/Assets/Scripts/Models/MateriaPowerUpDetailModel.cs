/*
 * Holds a materia power-up result: user data, success flag, level, value and added value, gold
 * cost and probability.
 */
using System;
using UnityEngine;

[Serializable]
public class MateriaPowerUpDetailModel : ScriptableObject
{
    public UserDataModel user;
    public bool isSuccess;
    public int level;
    public float val;
    public float addVal;
    public int costGold;
    public int probability;
}
