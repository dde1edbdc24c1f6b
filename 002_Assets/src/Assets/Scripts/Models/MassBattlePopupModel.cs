/*
 * Holds a mass id and the stamina it uses.
 */
using System;
using UnityEngine;

[Serializable]
public class MassBattlePopupModel : ScriptableObject
{
    public int massId;
    public int useStamina;
}
