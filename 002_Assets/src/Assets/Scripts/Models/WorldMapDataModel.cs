/*
 * An empty world map record with no fields of its own.
 */
using System;
using UnityEngine;

[Serializable]
public class WorldMapDataModel : ScriptableObject
{
}
