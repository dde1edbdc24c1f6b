/*
 * Holds a single serializable flag, isUpdated, as a ScriptableObject.
 */
using System;
using UnityEngine;

[Serializable]
public class BigBannerResponseModel : ScriptableObject
{
    public bool isUpdated;
}
