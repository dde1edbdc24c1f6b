/*
 * Holds reward type codes; UNIT_MST is 1 and MATERIAL_MST is 8.
 */
using System;
using UnityEngine;

[Serializable]
public class RewardMstModel : ScriptableObject
{
    public enum REWARD_TYPE
    {
        UNIT_MST = 1,
        MATERIAL_MST = 8,
    }
}
