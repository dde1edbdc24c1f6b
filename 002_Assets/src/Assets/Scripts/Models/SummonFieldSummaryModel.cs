/*
 * Summon field summary: id, image, info, quest count, and flags for active, available, first,
 * event, PvP and competition.
 */
using System;
using UnityEngine;

[Serializable]
public class SummonFieldSummaryModel : ScriptableObject
{
    public int fieldId;
    public string img;
    public string info;
    public int questNum;
    public bool active;
    public bool available;
    public bool isFirst;
    public bool isEvent;
    public bool isPvp;
    public bool isCompetition;
}
