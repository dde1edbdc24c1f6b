/*
 * Holds one sort entry: an integer type and its label text.
 */
using System;
using UnityEngine;

[Serializable]
public class MateriaSortInfoModel : ScriptableObject
{
    public int type;
    public string labelText;
}
