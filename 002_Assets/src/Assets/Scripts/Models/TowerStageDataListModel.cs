/*
 * Tower stage difficulty and stamina cost.
 */
using System;
using UnityEngine;

[Serializable]
public class TowerStageDataListModel : ScriptableObject
{
    public int difficulty;
    public int useStamina;
}
