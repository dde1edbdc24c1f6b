/*
 * Holds pentagram effect data: the leader unit attribute, the before values of its level, exp and
 * next exp, the exp and AP gained, and per-attribute entries.
 */
using System;
using UnityEngine;

[Serializable]
public class PentagramEffectModel : ScriptableObject
{
    public int leaderUnitAttribute;
    public int beforeAttributeLevel;
    public int beforeAttributeExp;
    public int beforeAttributeNextExp;
    public int gainAttributeExp;
    public int gainAp;
    public PentagramAttributeModel[] pentagramAttribute;
}
