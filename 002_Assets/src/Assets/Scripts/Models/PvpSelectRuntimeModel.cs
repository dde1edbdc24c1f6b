/*
 * Selected PvP opponent's uid and name.
 */
using System;
using UnityEngine;

[Serializable]
public class PvpSelectRuntimeModel : ScriptableObject
{
    public int enemyUid;
    public string enemyName;
}
