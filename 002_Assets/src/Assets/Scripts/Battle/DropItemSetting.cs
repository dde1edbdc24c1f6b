/*
 * Tuning for items that enemies drop: the chances and amounts for power, HP and fever items, the
 * prefabs and effects, and how a dropped item flies out, slows down, waits and is then pulled in.
 * Probabilities are held to 0–1 only by the inspector's Range sliders. A zero probability, as with
 * the HP and fever items by default, is left at that value here.
 */
using System;
using UnityEngine;

/// <summary>ドロップアイテム(回復アイテムと撃破報酬)の設定</summary>
[Serializable]
public class DropItemSetting
{
	[Range(0f, 1f)]
	public float powerItemDropProbability = 0.15f;			// パワーゲージアイテムのドロップ確率
	public float powerItemDropComboFactor = 0.3f;			// ドロップ数のコンボ係数
	[Range(0f, 1f)]
	public float powerItemRecoveryFactor = 0.1f;			// パワーゲージアイテムの回復量
	public int powerItemDropMax = 5;						// 1回の最大ドロップ数
	[Range(0f, 1f)]
	public float powerItemRecoveryDecreaseFactor = 0.9f;	// 必殺技を使うたびに回復量を下げる係数
	[Range(0f, 1f)]
	public float allPowerItemDropProbability = 0.01f;		// 全回復パワーゲージアイテムのドロップ確率
	public int powerRecoveryBreak = 5;						// ブレイク時に落とすパワーゲージアイテムの数
	[Range(0f, 1f)]
	public float hpItemDropProbability;						// HPアイテムのドロップ確率
	[Range(0f, 1f)]
	public float hpItemRecoveryFactor = 0.2f;				// HPアイテムの回復量(最大HPに対する割合)
	[Range(0f, 1f)]
	public float feverTimeItemDropProbability;				// フィーバーアイテムのドロップ確率

	public GameObject powerNormalItemPrefab;
	public GameObject powerCompleteItemPrefab;
	public GameObject hpItemPrefab;
	public GameObject feverTimeItemPrefab;
	public GameObject killRewardItemPrefab;
	public GameObject getItemEffect;						// 撃破報酬を取った時のエフェクト
	public GameObject recoveryEffect;						// 回復アイテムを取った時のエフェクト

	public bool useLookAt;									// アイテムをカメラに向ける
	public float initialVelocity = 3f;						// 飛び出す速さ
	public float dropDecreaseVelocityRate = 2f;				// 飛び出した後の減速率(毎秒)
	public float delayTime = 0.3f;							// 落ちてから吸い込まれるまでの時間
	public float moveAcceleration = 20f;					// 吸い込まれる時の加速度
}
