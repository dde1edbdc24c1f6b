/*
 * Holds a present's name and image strings.
 */
using System;
using UnityEngine;

[Serializable]
public class PresentDetailModel : ScriptableObject
{
    public string name;
    public string img;
}
