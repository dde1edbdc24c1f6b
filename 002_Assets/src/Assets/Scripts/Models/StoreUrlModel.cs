/*
 * Store link strings, one for ios and one for android.
 */
using System;
using UnityEngine;

[Serializable]
public class StoreUrlModel : ScriptableObject
{
    public string ios;
    public string android;
}
