/*
 * Wraps the materia master list, each entry a MateriaData.
 */
using System;
using UnityEngine;

[Serializable]
public class MateriaMstListModel : ScriptableObject
{
    public MateriaData[] materiaMstList;
}
