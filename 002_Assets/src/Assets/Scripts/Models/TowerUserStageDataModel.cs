/*
 * Current stage and all-cleared flag, kept as three numbered pairs.
 */
using System;
using UnityEngine;

[Serializable]
public class TowerUserStageDataModel : ScriptableObject
{
    public int currentStage1;
    public bool allCleared1;
    public int currentStage2;
    public bool allCleared2;
    public int currentStage3;
    public bool allCleared3;
}
