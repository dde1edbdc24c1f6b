/*
 * Reward item data: type, id, name and unit image.
 */
using System;
using UnityEngine;

[Serializable]
public class RewardItemEffectModel : ScriptableObject
{
    public int itemType;
    public int itemId;
    public string name;
    public string unitImg;
}
