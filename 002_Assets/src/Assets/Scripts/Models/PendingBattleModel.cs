/*
 * Holds a pending battle id, a finish time string and a remaining count.
 */
using System;
using UnityEngine;

[Serializable]
public class PendingBattleModel : ScriptableObject
{
    public int pendingBattleId;
    public string finishTime;
    public int remainCount;
}
