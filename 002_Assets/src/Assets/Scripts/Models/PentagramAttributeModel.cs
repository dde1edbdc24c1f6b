/*
 * Holds one attribute's level, current exp and next exp.
 */
using System;
using UnityEngine;

[Serializable]
public class PentagramAttributeModel : ScriptableObject
{
    public int attribute;
    public int attributeLevel;
    public int attributeExp;
    public int attributeNextExp;
}
