/*
 * A serializable pairing of a job type with its penetrate rate.
 */
using UnityEngine;

[System.Serializable]
public class PenetrateRateData
{
	public JobType jobType;
	public float penetrateRate;
}
