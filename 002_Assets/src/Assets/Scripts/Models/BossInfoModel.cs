/*
 * Holds five display label strings: attribute, weak job type and bad condition, with icon labels
 * for the attribute and the bad condition.
 */
using System;
using UnityEngine;

[Serializable]
public class BossInfoModel : ScriptableObject
{
    public string attributeLabel;
    public string attributeIconLabel;
    public string weakJobTypeLabel;
    public string useBadConditionLabel;
    public string useBadConditionIconLabel;
}
