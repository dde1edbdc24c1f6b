/*
 * Holds two MigrationDataModel values: migration data and a migration log.
 */
using System;
using UnityEngine;

[Serializable]
public class MigrationInfoModel : ScriptableObject
{
    public MigrationDataModel migrationData;
    public MigrationDataModel migrationLog;
}
