/*
 * Holds a single integer result code for a serial code input.
 */
using System;
using UnityEngine;

[Serializable]
public class InputSerialCodeResultModel : ScriptableObject
{
    public int resultCode;
}
