/*
 * Continue recovery data stored by the battle-continue pretask after a successful reply.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleContinueModel : ScriptableObject
{
    public int recoveryType;
    public int recoveryVolume;
    public int recoveryResult;
}
