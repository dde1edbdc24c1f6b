/*
 * Serializable data object holding a unit's base parameters; because it is marked Serializable,
 * Unity can save its public fields and show them in the inspector. BattleUnitHelper reads it as
 * the unit context's initialParameter. There, hp is the full-HP reference for HP ratios, attribute
 * picks a column of the attribute table, and dropItems is the unit-specific kill-reward list. The
 * class has no methods; the status, super-armor, growth and skill fields are plain values that
 * other code reads.
 */
using UnityEngine;
using System;

/*
  バトルユニットパラメータのデータクラス (control_baseがデータチェック）
  
  モデルのパラメータデータを管理するデータクラスです。
*/
[Serializable]
public class BattleUnitParameter {
    public UnitBattleType unitBattleType;                 // ユニットバトル種別
    public bool isLeader;                                 // 所属軍のリーダーかどうか
    public bool isOption;                                 // オプションユニットかどうか
    public int masterId;                                  // モデルのマスターID
    public int unitDataId;                                // ユニットデータID

    public string       name;                             // ユニット名称
    public string       tip;                              // ユニット説明文
    public int          exp;                              // ユニットの初期経験値
    /// <summary>
    /// GetLowestHpUnit divides the runtime hp by this value. For example, 50 current over 200 here
    /// is a ratio of 0.25.
    /// </summary>
    public int          hp;                               // ユニットの初期HP
    public float        speed;                            // ユニットの初期スピード
    public int          attack;                           // ユニットの初期攻撃力
    public int          defence;                          // ユニットの初期防御力
    /// <summary>
    /// Cast to int and used as the column index into BattleUnitHelper's six-column attribute table.
    /// </summary>
    public UnitBattleAttribute attribute;                 // ユニット属性
    public EnemyType type;                                 // 敵種別
    public int      superArmorPoint;                    // 敵の怯まないポイント
    public float      superArmorRecoveryPerSecond;        // 怯まないポイントの回復スピード
    public float  breakRecoveryTime;                      // Break状態の際の効果時間
    public int  breakDropPowerItemCount;                // Break状態時に置いていくパワーケージ回復アイテム
    public int attackPenetrate;                           // 貫通攻撃力の割合
    public float comboLimitTimeAir;                       // 空中での滞在限界時間
    public float comboLimitTimeOnGround;                  // 地上での滞在限界時間
    public int skillUpCount;                             // ゲージの上昇量
    public float armorRateUp;                             // 攻撃中の怯まないポイントの総量増減
    /// <summary>
    /// The helper's critical roll adds criticalPowerUp/100, read from the runtime parameter, to the
    /// base critical multiplier, capped at twice the base.
    /// </summary>
    public float criticalPowerUp;                         // クリティカルダメージ倍率変化
    public float criticalRatioUp;                         // クリ発率変化
    /// <summary>
    /// In the helper's bad-status roll, the same-named add and def fields on the runtime parameter
    /// are divided by 100 and added to a 0–1 chance.
    /// </summary>
    public float addBadStatusPoison;                      // 毒の状態異常攻撃力増減
    public float addBadStatusPalsy;                       // 麻痺の状態異常攻撃力増減
    public float addBadStatusCurse;                       // 呪いの状態異常攻撃力増減
    public float addBadStatusPetrifaction;                // 石化の状態異常攻撃力増減
    public float addBadStatusBlind;                       // 暗闇の状態異常攻撃力増減
    public float addBadStatusSilent;                      // 沈黙の状態異常攻撃力増減
    public float defBadStatusPoison;                      // 毒の状態異常防御力増減
    public float defBadStatusPalsy;                       // 麻痺の状態異常防御力増減
    public float defBadStatusCurse;                       // 呪いの状態異常防御力増減
    public float defBadStatusPetrifaction;                // 石化の状態異常防御力増減
    public float defBadStatusBlind;                       // 暗闇の状態異常防御力増減
    public float defBadStatusSilent;                      // 沈黙の状態異常防御力増減
    public MoveType moveType;                             // 移動の種類
    public JobType jobType;                               // 職種
    public int fieldType;                               // フィールド戦闘タイプ（近接攻撃体、遠距離攻撃体、移送体）
    public int rarity;                                    // レアリティ（プレイヤーユニットのみ）
    public JobType weakJobType;                           // 弱点の職種
    public string weakJobName;                           // 弱点の職種名
    public ResistanceLevel poisonResistance;             // 毒耐性レベル
    public ResistanceLevel paralysisResistance;          // 麻痺耐性レベル
    public ResistanceLevel petrifactionResistance;       // 石化耐性レベル
    public ResistanceLevel silenceResistance;            // 沈黙耐性レベル
    public ResistanceLevel darknessResistance;           // 暗闇耐性レベル
    public ResistanceLevel curseResistance;          // 呪い耐性レベル 
    public PenetrateRateData[] penetrateRates;            // 状態異常の貫通率
    public UnitSkillCommand[] skills;                     // スキルコマンド（プレイヤーユニットのみ）
    public int superSkillLevel;                     // 超必殺技レベル（benefit_typeのultra_skillに格納される）
    public int esotericSkillLevel;                      // 奥義レベル（必殺技レベル、taalet_skillに格納される） 強化可能上限以下なら0
    public int skillCount;                   // スキル発動ゲージ最大値（プレイヤーユニットのみ）
    public float ultraSkillPower;                         // 必殺技ゲージ最大値 (プレイヤーユニットのみ）
    public bool hasEsotericSkill;                     // 奥義を持っているか否か(プレイヤーユニットのみ）
    public FriendType friendType;                         // フレンドユニット判別（プレイヤーユニットのみ）
    public int friendMaxDistance;                     // フレンド最大召喚距離（プレイヤーユニットのみ）
    /// <summary>
    /// When this is null or empty, the kill-reward lottery uses the battle's current drop items
    /// instead. Otherwise its rates are walked in array order.
    /// </summary>
    public ItemData[] dropItems;                         // 敵のドロップアイテム
    public int enemyLevel;                                // 敵のユニットのレベルの値 敵の成長値計算に使用
    public int enemyGrowingLevel;                         // 敵のユニットの成長レベル 敵の成長値計算に使用
    public int enemyGammaParameterExp;                // 敵のユニットのガンマパラメータ 敵の成長値計算に使用
    public int enemyGammaParameterAttack;             // 敵のユニットのガンマパラメータ 敵の成長値計算に使用
    public int enemyGammaParameterDefense;            // 敵のユニットのガンマパラメータ 敵の成長値計算に使用
    public int enemyGammaParameterHp;                 // 敵のユニットのガンマパラメータ 敵の成長値計算に使用
    public int maxLevel;                              // ユニットのレベル上限値
    public int expInitValue;                               // ユニットの初期経験値
    public int expMaxValue;                                // ユニットの最大経験値
    public int attackInitValue;                            // ユニットの初期攻撃力
    public int attackMaxValue;                             // ユニットの最大攻撃力
    public int defenseInitValue;                           // ユニットの初期防御力
    public int defenseMaxValue;                            // ユニットの最大防御力
    public int hpInitValue;                                // ユニットの初期HP
    public int hpMaxValue;                                 // ユニットの最大HP
    public float skillRecoveryTimeMin;              // スキルの再使用可能時間
    public float skillRecoveryTimeMax;                    // スキルの再使用可能時間
    public float enemySuperArmorAccessionStartTime;   // 敵が怯まないポイントの加算処理の開始時間
    public float enemySuperArmorAccessionValuePerSecond; // 怯まないポイントの1秒間の加算値
    /// <summary>
    /// Unity's Range attribute limits inspector editing of this field and each following rate field
    /// to 0–1. It does not clamp values assigned from code.
    /// </summary>
    [Range(0f, 1f)]
    public float playerNormalSuperArmorRate;          // プレイヤーの通常時の怯みまないポイントの譲渡率
    [Range(0f, 1f)]
    public float playerAttacksSuperArmorRate;         // プレイヤーの攻撃中の怯みまないポイントの譲渡率
    [Range(0f, 1f)]
    public float enemyNormalSuperArmorRate;           // 敵の通常時の怯みまないポイントの譲渡率
    [Range(0f, 1f)]
    public float enemyAttacksSuperArmorRate;          // 敵の攻撃中の怯みまないポイントの譲渡率
    [Range(0f, 1f)]
    public float playerSkillSuperArmorRate;           // プレイヤー必殺技使用中の怯みまないポイントの譲渡率
    [Range(0f, 1f)]
    public float enemySkillSuperArmorRate;            // 敵の必殺技使用中の怯みまないポイントの譲渡率
    [Range(0f, 1f)]
    public float skillCriticalProbability;            // バウト倍率保持状態での
    [Range(0f, 1f)]
    public float invokeSkillProbability;              // 性能　必殺技を放つ確率 skillCountNumberが1つ以上の場合
    public float    skillIntervalTime;                    // スキル使用後のインターバル
    public float    counterThresholdComboOngoingTime;     // カウンターが可能な境界コンボが続く時間(秒)

} 
