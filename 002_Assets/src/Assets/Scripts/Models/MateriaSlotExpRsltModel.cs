/*
 * Holds a single integer, afterMaxMateria, for a materia slot expansion.
 */
using System;
using UnityEngine;

[Serializable]
public class MateriaSlotExpRsltModel : ScriptableObject
{
    public int afterMaxMateria;
}
