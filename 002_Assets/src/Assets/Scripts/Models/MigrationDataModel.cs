/*
 * Holds a single migration id string.
 */
using System;
using UnityEngine;

[Serializable]
public class MigrationDataModel : ScriptableObject
{
    public string migrationId;
}
