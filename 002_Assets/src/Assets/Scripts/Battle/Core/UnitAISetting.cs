/*
 * Serializable AI tuning: the ultra skill threshold (0 to 1), skill recovery time bounds and enemy
 * super armor gain.
 */
using UnityEngine;

[System.Serializable]
public class UnitAISetting
{
	[Range(0f, 1f)] public float ultraSkillUsePower = 1.0f;

	public float skillRecoveryTimeMin = 5.0f;
	public float skillRecoveryTimeMax = 10.0f;

	public float enemySuperArmorAccessionStartTime=10.0f;
	public float enemySuperArmorAccessionValuePerSecond=0.01f;
}
