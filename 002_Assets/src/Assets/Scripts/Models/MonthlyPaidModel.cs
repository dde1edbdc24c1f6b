/*
 * Holds a single integer, monthlyPaid.
 */
using System;
using UnityEngine;

[Serializable]
public class MonthlyPaidModel : ScriptableObject
{
    public int monthlyPaid;
}
