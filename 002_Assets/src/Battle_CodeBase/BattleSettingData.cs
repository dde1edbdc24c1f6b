/*
 * Holds tunable numbers for the battle: damage coefficients, power and HP item drop chances and
 * recovery factors, fever-time length and drop interval, enemy stat growth and caps, and enemy
 * appearance timing. The fields are public and serializable, so they can be set per scene.
 */
using System;
using UnityEngine;

/// <summary>
/// BattleManagerのセッティングデータを保持するクラス
/// Scene接続必須。
/// </summary>
[Serializable]
public class BattleSettingData
{
	public float damageCoefficientAlpha = 1000f;			// ダメージ計算用の数値
	public float damageCoefficientBeta = 0.93f;				// ダメージ計算用の数値
	public float feverTimeItemDropProbability;			// フィーバータイム中のアイテムドロップ確立

	/// <summary>
	/// Range only limits editing in the Unity Inspector; values assigned from code are not clamped.
	/// </summary>
	[Range(0f, 1f)]
	public float powerItemDropProbability = 0.15f;          // パワーゲージアイテムのドロップ確立
	public float powerItemDropComboFactor = 0.3f;			//　ドロップアイテムコンボ係数
	[Range(0f, 1f)]
	public float powerItemRecoveryFactor  = 0.1f;           // ゲージアイテム回復係数
	public int powerItemDropMax = 5;                        // 最大ドロップ数

	[Range(0f, 1f)]
	public float powerItemRecoveryDecreaseFactor = 0.9f;    // さらに回復係数を下げる(同じくらい倒しつづけたら弱くなる)
	[Range(0f, 1f)]
	public float allPowerItemDropProbability = 0.01f;       // 全体パワーゲージアイテム(固定でこの型)

	public int ftModeDuration = 10;							// FTの時間
	public int ftModeDropItemTimeInterval = 10;             // FT中のドロップアイテムの時間
	public float ftModeAttackIncreaseFactor = 1.0f;			// FT中の攻撃ブースト

	////// 敵関連 //////

	// HPの成長値
	public float hpGrowFactor;
	// 攻撃力の成長値
	public float attackGrowFactor;
	// 守備力の成長値
	public float defenseGrowFactor;
	// 敵のHP上限値
	public int enemyUpperHp;
	// 敵の攻撃上限値
	public int enemyUpperAttack;
	// 敵の守備上限値
	public int enemyUpperDefense;

	// 敵を表示する間隔 (= 強制的に出現させないで経過する秒数)
	public float appearEnemyWaitInterval;
	// 敵を表示する間隔 (= 強制的に出現させないで経過する秒数。数値がインターバルより短い時に利用する)
	public float appearEnemyWaitShortInterval;
	// 強制的に敵を表示させるときの、表示している敵の最大出現数(BattleManagerでのSpawn制御時)
	public int enemyAppearLimitCount;
	// 強制的に敵を表示させる間隔 (= 強制的に敵を出現させる秒数。BattleManager以外からの強制制御用)
	public int forceAppearEnemyInterval;
	// HPアイテムの確率
	public float hpItemDropProbability;

	/// <summary>
	/// Fields without initializers, such as the enemy growth and cap values, start at zero unless
	/// set through serialization or code.
	/// </summary>
	public BattleSettingData()
	{}
}
