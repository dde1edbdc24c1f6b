using UnityEngine;

// Battle AI and damage tuning (BattlePageSetting.AI); the damage coefficients can come from the server.
[System.Serializable]
public class AISetting
{
	public float damageCoefficientAlpha = 1000f;	// damage = alpha * (raw / alpha) ^ beta
	public float damageCoefficientBeta = 1f;
	public float baseDamageFactor = 0.01f;			// part of the attack always dealt
	public float damageMinWhenValueIsMinus = 1f;
	public float damageMaxWhenValueIsMinus = 10f;
	public float comboDamageFactor = 0.01f;			// per combo of the target
	public float attributeWeekFactor = 1.5f;
	public float attributeStrongFactor = 0.5f;
	public float criticalDamageFactor = 1.5f;
	public float skillLevelDamageFactor = 0.05f;	// per skill level

	public float canBackHeadDistance = 3f;			// a unit backs off only this near its head unit
	public float escapeRangeStopMoveFactor = 1.5f;
	public float tightSkillRangeStopMoveFactor = 0.8f;
	public float wideSkillRangeStopMoveFactor = 0.8f;
	public float attackRangeStopMoveFactor = 0.8f;
	public float forwardVelocityWhenSkill = 6f;
	public float jumpVelocity = 10f;
	public float jumpDirectionAssistRate = 0.5f;

	public float wallColisionEpsilon = 0.1f;
	public float groundColisionEpsilon = 0.1f;
	public float velocityEpsilon = 0.01f;

	public PhysicsMaterial2D normalUnitMaterial;
	public PhysicsMaterial2D damageUnitMaterial;
	public GameObject runAwayEffect;

	public float continuePowerupDuration = 10f;
	public float continuePowerupAttackMultiple = 2f;
}
