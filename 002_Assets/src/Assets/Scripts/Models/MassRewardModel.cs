/*
 * Holds a mass id with a reward name and quantity.
 */
using System;
using UnityEngine;

[Serializable]
public class MassRewardModel : ScriptableObject
{
    public int massId;
    public string name;
    public int quantity;
}
