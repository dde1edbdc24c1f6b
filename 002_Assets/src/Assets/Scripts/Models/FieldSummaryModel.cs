/*
 * Holds one field's summary: id, image, BGM and info strings, a quest count, and six boolean flags
 * such as active, available and isPvp.
 */
using System;
using UnityEngine;

[Serializable]
public class FieldSummaryModel : ScriptableObject
{
    public int fieldId;
    public string img;
    public string bgm;
    public string info;
    public int questNum;
    public bool active;
    public bool available;
    public bool isEvent;
    public bool isCompetition;
    public bool isPvp;
    public bool isFirst;
}
