/*
 * Holds a single integer, num.
 */
using System;
using UnityEngine;

[Serializable]
public class PresentDeleteInfoModel : ScriptableObject
{
    public int num;
}
