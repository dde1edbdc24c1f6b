/*
 * Holds a single boolean materia sort indicator flag.
 */
using System;
using UnityEngine;

[Serializable]
public class MateriaSortIndicatorModel : ScriptableObject
{
    public bool materiaSortIndicator;
}
