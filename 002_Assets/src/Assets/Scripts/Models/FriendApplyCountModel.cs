/*
 * Holds a single integer, the friend apply count.
 */
using System;
using UnityEngine;

[Serializable]
public class FriendApplyCountModel : ScriptableObject
{
    public int friendApplyCount;
}
