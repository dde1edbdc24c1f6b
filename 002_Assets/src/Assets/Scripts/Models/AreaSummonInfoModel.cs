/*
 * Holds the summon summary of each field as an array.
 */
using System;
using UnityEngine;

[Serializable]
public class AreaSummonInfoModel : ScriptableObject
{
    public SummonFieldSummaryModel[] fieldSummaryList;
}
