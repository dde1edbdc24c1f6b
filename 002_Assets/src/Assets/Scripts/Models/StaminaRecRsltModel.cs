/*
 * Stamina after recovery and the stamina maximum.
 */
using System;
using UnityEngine;

[Serializable]
public class StaminaRecRsltModel : ScriptableObject
{
    public int afterStamina;
    public int staminaMax;
}
