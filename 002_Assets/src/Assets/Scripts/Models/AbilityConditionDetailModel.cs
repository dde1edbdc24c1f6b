/*
 * Serializable ScriptableObject holding one ability condition's type and value.
 */
using System;
using UnityEngine;

[Serializable]
public class AbilityConditionDetailModel : ScriptableObject
{
    public int conditionType;
    public int conditionValue;
}
