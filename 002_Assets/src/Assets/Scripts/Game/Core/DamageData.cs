/*
 * Carries a hit's damage and display type; the float constructor truncates toward zero, so 12.9
 * gives 12.
 */
using UnityEngine;
using System;

[Serializable]
public class DamageData
{
    public int damage;
    public DamageTextType textType;
    public bool isForce;
    public DamageData(float damage, DamageTextType textType)
        : this((int)damage, textType)
    {
    }
    public DamageData(int damage, DamageTextType textType)
    {
        this.damage = damage;
        this.textType = textType;
    }
}
