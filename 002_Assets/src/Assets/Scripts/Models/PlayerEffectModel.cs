/*
 * Holds player values: level, exp and next exp, stamina and its maximum, deck cost, max friends
 * and AP.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerEffectModel : ScriptableObject
{
    public int level;
    public int exp;
    public int nextExp;
    public int staminaMax;
    public int stamina;
    public int deckCost;
    public int maxFriend;
    public int ap;
}
