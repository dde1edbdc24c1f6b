/*
 * Declares a ScriptableObject with no fields of its own.
 */
using System;
using UnityEngine;

[Serializable]
public class MateriaListModel : ScriptableObject
{
}
