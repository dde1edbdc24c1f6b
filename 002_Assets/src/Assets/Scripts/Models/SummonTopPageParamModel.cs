/*
 * Summon top page parameters: button id and two field ids.
 */
using System;
using UnityEngine;

[Serializable]
public class SummonTopPageParamModel : ScriptableObject
{
    public int ButtonId;
    public int PreferredFieldId;
    public int RotationPanelContentFieldId;
}
