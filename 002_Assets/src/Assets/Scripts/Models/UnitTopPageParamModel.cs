/*
 * Page parameters for the unit top page: a summon flag and the page to return to.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitTopPageParamModel : ScriptableObject
{
    public bool isSummon;
    public PageName returnTo;
}
