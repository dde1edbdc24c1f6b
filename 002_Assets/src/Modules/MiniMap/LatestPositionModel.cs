using System;
using UnityEngine;

/// <summary>
/// 最後にいたポジションを返す構造
/// </summary>
[Serializable]
public class LatestPositionModel : ScriptableObject
{
    /// <summary>
    /// Plain data holder with no logic; the three ids together record the last position.
    /// </summary>
    public int latestType; // タイプ
    public int latestAreaId; //エリアId
    public int latestMassId; //マス目Id
}
