/*
 * Holds an attribute code, its level and a required attack value.
 */
using System;
using UnityEngine;

[Serializable]
public class UserAttributeDetailModel : ScriptableObject
{
    public int attribute;
    public int attributeLevel;
    public int needAttack;
}
