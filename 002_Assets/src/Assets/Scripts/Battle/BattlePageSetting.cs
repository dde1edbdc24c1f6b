/*
 * Gathers the battle's tuning groups as serialized fields, each created with its defaults so none
 * starts null. InitStatics must run before code reads the static bad-status resistances or damage
 * text type settings. Until then the resistance array is null and the text types hold their built
 * defaults. Times are in seconds, and probabilities are held to 0–1 only by the inspector's Range
 * sliders.
 */
using System;
using UnityEngine;

/// <summary>
/// バトルページの設定(インスペクターで調整する値)。サーバーの値は BattleContext.ApplyServerSetting で上書きされる
/// </summary>
[Serializable]
public class BattlePageSetting
{
	public AISetting AI = new AISetting();
	public ArmorBreakSetting armorBreak = new ArmorBreakSetting();
	public BadStatusSetting badStatus = new BadStatusSetting();
	public ComboSetting combo = new ComboSetting();
	public DamageTextSetting damageText = new DamageTextSetting();
	public DropItemSetting dropItem = new DropItemSetting();
	public FieldSetting field = new FieldSetting();
	public HpBarSetting hpBar = new HpBarSetting();
	public ShadowSetting shadow = new ShadowSetting();
	public SpModeSetting spMode = new SpModeSetting();
	public StageSetting stage = new StageSetting();
	public TargetUnitSetting targetUnit = new TargetUnitSetting();

	/// <summary>インスタンスを持たない所から参照される値を静的領域に移す</summary>
	public void InitStatics()
	{
		// Only references are assigned, so later edits to the instance arrays also show through
		// the statics.
		BadStatusSetting.resistanceFactors = badStatus.resistanceFactorsByLevel;
		DamageTextSetting.damageTypeSettings = damageText.typeSettings;
	}

	[Serializable]
	public class BadStatusSetting
	{
		/// <summary>耐性レベル(ResistanceLevel)ごとの状態異常の防ぎやすさ</summary>
		public static float[] resistanceFactors;

		// 耐性なし、弱、(なし)、中、(なし)、強、(なし)、無効 (毒フィールドの耐性の並びと同じ)
		public float[] resistanceFactorsByLevel = { 0f, 0.25f, 0f, 0.5f, 0f, 0.75f, 0f, 1f };
		public GameObject poisonEffect;
		public GameObject paralysisEffect;
		public GameObject curseEffect;
		public GameObject blindnessEffect;
		public GameObject silenceEffect;

		/// <summary>
		/// Each bad status has its own duration, and its damage and miss values are read as shares
		/// or chances, not fixed amounts.
		/// </summary>
		public float poisonEffectiveTime = 10f;
		public float poisonDamageGap = 1f;			// 毒ダメージの間隔(秒)
		public float poisonDamegeFactor = 0.02f;	// 毒ダメージ(最大HPに対する割合)
		public float paralysisEffectiveTime = 3f;
		public float curseEffectiveTime = 10f;
		[Range(0f, 1f)]
		public float curseReflectProbability = 0.3f;	// 攻撃した時に自分が傷つく確率
		public float curseDamageFactor = 0.5f;
		public float petrifactionEffectiveTime = 5f;
		public Material petrifactionEffect;			// 石化中の見た目
		public float petrifactionMassFactor = 3f;
		public float petrifactionDamageFactor = 0.5f;	// 石化中に受けるダメージの倍率
		public float blindnessEffectiveTime = 10f;
		[Range(0f, 1f)]
		public float blindnessMissProbability = 0.5f;	// 攻撃が外れる確率
		public float silenceEffectiveTime = 10f;
	}

	[Serializable]
	public class ComboSetting
	{
		public float comboLimitTimeOnGround = 1.5f;	// 地上にいる時のコンボ継続猶予時間
		public float comboLimitTimeInAir = 3f;		// 空中にいる時のコンボ継続猶予時間
		public float comboLimitAfterUltraSkill = 1f;	// 必殺技の後にコンボが続く時間
	}

	[Serializable]
	public class FieldSetting
	{
		/// <summary>
		/// Each field kind has its own duration and effect prefab; the gap values are the seconds
		/// between damage or recovery ticks.
		/// </summary>
		public float iceEffectiveTime = 15f;
		public GameObject iceEffect;
		public PhysicsMaterial2D icePhysicMaterial;

		public float poisonEffectiveTime = 15f;
		public GameObject poisonEffect;
		public float poisonDamageGap = 1f;
		public float poisonDamegeFactor = 0.03f;
		/// <summary>
		/// These are the poison field damage multipliers by resistance, and they fall as resistance
		/// grows: 0.75, 0.5, 0.25.
		/// </summary>
		public float poisonWeakResistanceFactor = 0.75f;
		public float poisonMiddleResistanceFactor = 0.5f;
		public float poisonStrongResistanceFactor = 0.25f;

		public float windEffectiveTime = 15f;
		public GameObject windEffect;
		public float windSpeedFactor = 1.5f;

		public float lavaEffectiveTime = 15f;
		public GameObject lavaEffect;
		public float lavaDamageGap = 1f;
		/// <summary>
		/// lavaDamage is a fixed amount per tick, unlike the poison factors, which are shares.
		/// </summary>
		public int lavaDamage = 100;

		public float holyLightEffectiveTime = 15f;
		public GameObject holyLightEffect;
		public float holyLightDamageGap = 1f;
		public float holyLightRecoveryFactor = 0.03f;

		public float gravityForceEffectiveTime = 15f;
		public GameObject gravityForceEffect;
		public float gravityForceFactor = 2f;
	}

	[Serializable]
	public class ShadowSetting
	{
		public Sprite unitShadow;
		public float scaleFactor = 1f;
	}

	[Serializable]
	public class SpModeSetting
	{
		public float SpModeDisConversion = 1f;		// 実距離から表示距離(m)への換算
		public float SpModeSpawnDis = 10f;			// 敵を出現させる先の距離
		public float SpModePatrolVelocity = 3f;		// 進軍速度
		public int SpModeFriendDefaultMaxDistance = 100;	// フレンドがついてくる最低距離
	}

	[Serializable]
	public class StageSetting
	{
		public PhysicsMaterial2D normalGroundPhysicMaterial;
		public bool roopInNormal;
	}

	[Serializable]
	public class TargetUnitSetting
	{
		public bool enable = true;
		public GameObject targetMarkPrefab;
	}
}
