/*
 * Holds the mutable battle state of one unit, seeded from a BattleUnitParameter by the constructor
 * and then read and changed by the battle code while the fight runs. isDead, isOverkillMode and
 * isBreak are not stored: each is worked out on every read from hp, the overkill fields and
 * superArmorPoint. GetResistance and GetPenetrateRate look up values in resistances and
 * penetrateRates, which the constructor leaves unset.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BattleUnitRuntimeParameter
{
	/// <summary>
	/// Returned by GetPenetrateRate for any job that has no entry in penetrateRates.
	/// </summary>
	private const float defaultPenetrateRate = 1.0f;

	public UnitType type;

	public int hp;
	public float speed;
	public int attack;
	public int defence;
	public int skillCount;
	public bool isInfinitySkillCount;
	public float ultraSkillPower;
	public int combo;
	public int superArmorPoint;
	public int attackPenetrate;
	public float damageMotionFinishTime;

	public float breakRemainTime;
	public bool isAir;
	public AttackType attackType = AttackType.None;
	public BattleUnitBase attackTarget = null;

	public float criticalProbability;
	public BarrierRangeTrigger barrier; // nullが入る場合があります。判定時にケアしてあるので使用時はひとまずそのままで。

	public int powerRecoveryItemCount;
	public int allPowerRecoveryItemCount;
	public int hpRecoveryItemCount;
	public int feverTimeItemCount;
	public int killRewardItemCount;

	public bool isDead
	{
		get
		{
			// With allowOverKill set, this stays false even when hp is 0. With it clear, hp 0
			// gives true.
			return !this.allowOverKill && this.hp == 0;
		}
	}

	public bool isOverkillMode
	{
		get
		{
			// An overkillTime of 0 means the mode has no end time. Otherwise the mode holds only
			// while Time.time is below it; for example, overkillTime 12.5 at Time.time 10 gives
			// true, and at 13 gives false.
			return this.overkillMode && (this.overkillTime == 0 || this.overkillTime > Time.time);
		}
	}

	public Vector2 knockBackInitialVelocity = Vector2.zero;


	public BadStatusComponent badStatus;

	public float skillDamageFactor;
	public float ultraSkillDamageFactor;

	public float ongoingComboStartTime;

	public ResistanceLevel[] resistances;
	public Dictionary<JobType, float> penetrateRates;

	public bool allowOverKill;
	/// <summary>
	/// True only when the super armor points are exactly 0.
	/// </summary>
	public bool isBreak { get { return this.superArmorPoint == 0; } }
	public float comboLimitTimeInAir;   //空中にいる時のコンボ継続猶予時間
	public float comboLimitTimeOnGround;//地上にいる時のコンボ継続猶予時間

	public int skillUpCount;   //スキル回数増加値
	public int skillUseCount;  //スキル回数使用値

	public float armorRateUp;       //アーマー倍率アップ
	public float criticalPowerUp;   //クリティカル威力アップ
	public float criticalRatioUp;    //クリティカル発生条率アップ

	public float overkillDelay = 2.0f;  // オーバ−キル発動猶予オーバ−キルモード発生時間
	public float addBadStatusPoison;
	public float addBadStatusPalsy;
	public float addBadStatusCurse;
	public float addBadStatusPetrifaction;
	public float addBadStatusBlind;
	public float addBadStatusSilent;
	public float defBadStatusPoison;
	public float defBadStatusPalsy;
	public float defBadStatusCurse;
	public float defBadStatusPetrifaction;
	public float defBadStatusBlind;
	public float defBadStatusSilent;

	/// <summary>
	///  デバック状態のリスト
	/// </summary>
	public DebugStatusComponentList DebugStatus;

	/// <summary>
	/// 超必殺コマンド達成回数
	/// </summary>
	public int superSkillCount;

	/// <summary>
	/// 秘技コマンド達成回数
	/// </summary>
	public int esotericSkillCount;

    /// <summary>
    ///  他ユニットに与えたダメージ
    /// </summary>
    public float damageDealt;


	public bool overkillMode;
	public float overkillTime;
	public bool skillRecover;
    /// <summary>
    ///  デバック状態のリスト
    /// </summary>
    [System.Serializable]
	public class DebugStatusComponentList
	{
		public DebugStatusComponent Unrivaled;
		public DebugStatusComponent SkillGaugeMax;
		public DebugStatusComponent SpecialGaugeMax;
		public DebugStatusComponent GiveFixedDamage;
		public DebugStatusComponent ReceiveFixedDamage;
		public DebugStatusComponent GiveHitInvalid;
		public DebugStatusComponent ReceiveHitInvalid;
	}

	/// <summary>
	/// speed, attack, defence, resistances and penetrateRates are not set here. resistances and
	/// penetrateRates must be assigned before GetResistance or GetPenetrateRate is called, or those
	/// calls throw a NullReferenceException.
	/// </summary>
	public BattleUnitRuntimeParameter(UnitType type, BattleUnitParameter parameter)
	{
		this.type = type;
		this.hp = parameter.hp;
		// The skillUpCount bonus is folded into the starting count, so base 3 plus bonus 2 gives
		// 5. The bonus is also kept on its own at the skillUpCount assignment.
		this.skillCount = parameter.skillCount + parameter.skillUpCount;
		this.comboLimitTimeInAir = parameter.comboLimitTimeAir;
		this.comboLimitTimeOnGround = parameter.comboLimitTimeOnGround;
		this.ultraSkillPower = parameter.ultraSkillPower;
		this.superArmorPoint = parameter.superArmorPoint;
		this.skillUpCount = parameter.skillUpCount;
		this.armorRateUp= parameter.armorRateUp;
		this.criticalPowerUp= parameter.criticalPowerUp;
		this.criticalRatioUp= parameter.criticalRatioUp;
		this.addBadStatusPoison = parameter.addBadStatusPoison;
		this.addBadStatusPalsy = parameter.addBadStatusPalsy;
		this.addBadStatusCurse = parameter.addBadStatusCurse;
		this.addBadStatusPetrifaction = parameter.addBadStatusPetrifaction;
		this.addBadStatusBlind = parameter.addBadStatusBlind;
		this.addBadStatusSilent = parameter.addBadStatusSilent;
		this.defBadStatusPoison = parameter.defBadStatusPoison;
		this.defBadStatusPalsy = parameter.defBadStatusPalsy;
		this.defBadStatusCurse = parameter.defBadStatusCurse;
		this.defBadStatusPetrifaction = parameter.defBadStatusPetrifaction;
		this.defBadStatusBlind = parameter.defBadStatusBlind;
		this.defBadStatusSilent = parameter.defBadStatusSilent;

		this.combo = 0;

		this.superSkillCount = 0;
		this.esotericSkillCount = 0;

		// Only the list object is created; each DebugStatusComponent field in it stays at its
		// default until assigned.
		this.DebugStatus = new DebugStatusComponentList();
	}

	public ResistanceLevel GetResistance(BadStatus status)
	{
		// The enum's integer value is the array index, so resistances needs one entry per
		// BadStatus value in enum order. A shorter array throws IndexOutOfRangeException.
		return this.resistances[(int)status];
	}

	public float GetPenetrateRate(JobType job)
	{
		float value;
		// A job with no dictionary entry falls back to defaultPenetrateRate of 1.0.
		if (this.penetrateRates.TryGetValue(job, out value))
		{
			return value;
		}
		else
		{
			return defaultPenetrateRate;
		}
	}

	/// <summary>
	/// Only the four recovery and fever counters are cleared; killRewardItemCount keeps its value.
	/// </summary>
	public void ResetDropItemCount()
	{
		this.powerRecoveryItemCount = 0;
		this.allPowerRecoveryItemCount = 0;
		this.hpRecoveryItemCount = 0;
		this.feverTimeItemCount = 0;
	}

	public enum AttackType
	{
		None,
		Normal,
		Skill,
		UltraSkill
	}
}
