/*
 * Tower reward: type, id, name, image, quantity, stage and stage factor.
 */
using System;
using UnityEngine;

[Serializable]
public class TowerRewardDataModel : ScriptableObject
{
    public int dataType;
    public int dataId;
    public string name;
    public string unitImg;
    public int quantity;
    public int stage;
    public int stageFactor;
}
