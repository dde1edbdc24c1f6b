/*
 * Holds a competition record as five integer counters: distance, enemy subjugation, combo, play
 * count and fever.
 */
using System;
using UnityEngine;

[Serializable]
public class CompetitionRecordModel : ScriptableObject
{
    public int distance;
    public int enemySubjugation;
    public int combo;
    public int playCount;
    public int fever;
}
