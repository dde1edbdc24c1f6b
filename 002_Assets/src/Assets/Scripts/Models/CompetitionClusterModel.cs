/*
 * Holds three strings: the current cluster name, the next cluster name and a cluster condition.
 */
using System;
using UnityEngine;

[Serializable]
public class CompetitionClusterModel : ScriptableObject
{
    public string competitionClusterName;
    public string nextCompetitionClusterName;
    public string competitionClusterCondition;
}
