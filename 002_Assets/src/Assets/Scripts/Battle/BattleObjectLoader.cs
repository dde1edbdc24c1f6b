/*
 * Builds a battle scene from start data and then drives the flow between waves, the boss entrance,
 * the special mode, continue and the end of battle. LoadInitial must run first: it spawns the
 * stage, hooks this loader to the context's wave and special-mode events, spawns units for the
 * battle type and starts the opening effect. Each effect's finish callback moves play on, as in
 * start effect, then OnFinishStartEffect, then StartWave, and wave-end events route through
 * OnFinishWave and OnFinishWaveInterval. State lives in the shared BattleContext and in two maps
 * from each spawned unit to its stage slot index. The reset and continue paths read those maps to
 * put units back in their slots.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Daldatra;

/// <summary>
/// バトル開始時に起動される.
/// Battleシーン上に定義されているGameObject等を動的ロードするクラス.
/// </summary>
public class BattleObjectLoader : MonoBehaviour
{
    public GameObject autoBattle; // 自動戦闘コントローラ
    /// <summary>
    /// Parent of every spawned unit and the damage text factory; LoadInitial moves it onto the
    /// stage ground so the spawn transforms and this area share one origin.
    /// </summary>
    public GameObject playArea;
    public bool useLookAtCamera; // true = ユニットがカメラ座標に顔を向ける

    /// <summary> ゲーム開始時エフェクト(英語) GameObject </summary>
    public GameObject startEffect;
    /// <summary> ゲーム開始時エフェクト(フランス語) GameObject </summary>
    public GameObject startEffectFR;
    /// <summary> ゲーム勝利時エフェクト(英語) GameObject </summary>
    public GameObject winEffect;
    /// <summary> ゲーム敗北時エフェクト(英語) GameObject </summary>
    public GameObject loseEffect;
    /// <summary> ゲーム勝利時エフェクト(ドイツ語) GameObject </summary>
    public GameObject winEffectDE;
    /// <summary> ゲーム敗北時エフェクト(ドイツ語) GameObject </summary>
    public GameObject loseEffectDE;
    /// <summary> ゲーム勝利時エフェクト(フランス語) GameObject </summary>
    public GameObject winEffectFR;
    /// <summary> ゲーム敗北時エフェクト(フランス語) GameObject </summary>
    public GameObject loseEffectFR;
    /// <summary> ボス発生エフェクト GameObject </summary>
    public GameObject bossAppearUIEffect;
    /// <summary> フィーバー開始エフェクト GameObject </summary>
    public GameObject feverTimeEffect;
    /// <summary> バトルBGM </summary>
    public AudioBGMLoader bgmLoader;

    /// <summary>
    /// Kept for the whole battle, because the wave, continue and regeneration paths read players,
    /// waves and battle type from it long after LoadInitial returns.
    /// </summary>
    private BattleStartData _startData; // バトル開始データ
    private BattleContext _battleContext; // バトルコンテキスト

    private EffectLoader _effectLoader;
    /// <summary>
    /// Filled as players and friends spawn and cleared by the regeneration methods;
    /// ResetPositionPlayers looks up every unit in context.players here, so a player missing from
    /// this map makes the dictionary indexer throw.
    /// </summary>
    private Dictionary<BattleUnitBase, int> _playerIndexes = new Dictionary<BattleUnitBase, int>();// プレイヤーのインデックスデータ<BattleUnit, index>
    /// <summary>
    /// Rewritten every time a wave loads; ResetPositionNormalEnemies needs every enemy in
    /// context.enemies to have an entry.
    /// </summary>
    private Dictionary<BattleUnitBase, int> _enemyIndexes = new Dictionary<BattleUnitBase, int>();// エネミーのインデックスデータ<BattleUnit, index>
    /// <summary>
    /// Delay in seconds passed to Invoke in OnFinishWaveInterval, so the boss-warning effect shows
    /// for 0.5 s before LoadBossUnit spawns the next wave.
    /// </summary>
    private float bossAppearDelayTime = 0.5f; // ボス出現時の表示を遅延させる

    /// <summary>
    /// Entry point, called once per battle with the start data and a context that already holds the
    /// camera, UI and settings. It wires the context before spawning anything, because unit Init
    /// and the skill generator read stage, playArea and battleType from it.
    /// </summary>
    public void LoadInitial(BattleStartData startData, BattleContext context)
    {
        this._startData = startData;
        this._battleContext = context;

        // The stage prefab is created under this loader, and its BattleStage supplies every spawn
        // transform used later (players, enemies, boss, special mode).
        GameObject stageObject = GameObjectUtility.AddChild(this.gameObject, this._startData.stage);
        BattleStage battleStage = stageObject.GetComponent<BattleStage>();
        battleStage.Init(this._battleContext);

        this._battleContext.stage = battleStage;
        this._battleContext.useLookAtCamera = this.useLookAtCamera;
        this._battleContext.playArea = this.playArea;
        // These three subscriptions are how wave and special-mode ends come back into this class;
        // OnFinishWave later removes its own handler after a final win or a Pvp loss.
        this._battleContext.OnFinishWave += this.OnFinishWave;
        this._battleContext.OnFinishWaveInterval += this.OnFinishWaveInterval;
        this._battleContext.OnFinishBattleSpMode += this.OnFinishBattleSpMode;
        this._battleContext.battleType = this._startData.battleType;

        // Snap the unit parent onto the ground so the stage's position transforms line up with
        // where units stand.
        playArea.transform.position = battleStage.ground.transform.position;

        playBGM();

        // スキル
        UnitSkillGenerator skillGenerator = this.gameObject.AddComponent<UnitSkillGenerator>();
        skillGenerator.Init(this._battleContext);
        this._battleContext.skillGenerator = skillGenerator;
        // Player skills are optional; a null or empty array just leaves the generator with no
        // pre-registered skills.
        if (!ArrayUtility.IsNullOrEmpty(startData.playerSkills))
        {
            skillGenerator.AddSkills(startData.playerSkills, null);
        }

        LoadDamageText();

        switch (this._startData.battleType)
        {
            case BattleType.Normal:
            case BattleType.Mass:
            case BattleType.Daily:
            case BattleType.Tower:
                this.LoadPlayers();
                // Initial wave loads in Appear mode with isVisibleBoss false: bosses start hidden
                // in Appear mode and normal enemies start Inactive, until OnFinishStartEffect
                // starts the boss animation.
                this.LoadNormalEnemies(BattleUnitMode.Appear, false);
                // Only French has its own start effect; every other language code gets the English
                // one. The same choice repeats in each branch below.
                if (Localization.getLanguageCode() == "fr")
                {
                    this.LoadAutoDestroyEffect(this.startEffectFR, () =>
                        {
                            this.OnFinishStartEffect();
                        });
                }
                else
                {
                    this.LoadAutoDestroyEffect(this.startEffect, () =>
                        {
                            this.OnFinishStartEffect();
                        });
                }
                // Whether the stage loops comes from settings for these normal types, is forced on
                // for the giant boss and off for Joint, Competition and Pvp.
                battleStage.roop = this._battleContext.setting.stage.roopInNormal;
                break;
            case BattleType.Boss:
                this.LoadPlayers();
                // No start effect is queued here; LoadBoss subscribes OnFinishBossAppear, which
                // plays the start effect and then calls StartWave once the boss entrance ends.
                this.LoadBoss();
                battleStage.roop = true;
                break;
            case BattleType.Joint:
                // Joint uses the special-mode slots and friend parties and spawns no enemies here;
                // OnFinishStartEffect sends it to StartSpMode.
                this.LoadSpModePlayers();
                if (Localization.getLanguageCode() == "fr")
                {
                    this.LoadAutoDestroyEffect(this.startEffectFR, () =>
                        {
                            this.OnFinishStartEffect();
                        });
                }
                else
                {
                    this.LoadAutoDestroyEffect(this.startEffect, () =>
                        {
                            this.OnFinishStartEffect();
                        });
                }
                battleStage.roop = false;
                break;
            case BattleType.Competition:

                this.LoadPlayers();
                if (Localization.getLanguageCode() == "fr")
                {
                    this.LoadAutoDestroyEffect(this.startEffectFR, () =>
                        {
                            this.OnFinishStartEffect();
                        });
                }
                else
                {
                    this.LoadAutoDestroyEffect(this.startEffect, () =>
                        {
                            this.OnFinishStartEffect();
                        });
                }
                battleStage.roop = false;

                // Competition is the only type that reacts to fever: the start swaps in the fever
                // effect and boss BGM, the finish hides the counter and restores normal BGM.
                this._battleContext.battleFeverComponent.OnFeverEffectStart += FeverModeStarts;
                this._battleContext.battleFeverComponent.OnFeverEffectFinish += FeverModeFinishes;
                break;
            case BattleType.Pvp:

                // Order matters: LoadPvpEnemies moves the same stage transforms that
                // LoadPvpPlayers just shifted and spawned players from.
                this.LoadPvpPlayers();
                this.LoadPvpEnemies();
                if (Localization.getLanguageCode() == "fr")
                {
                    this.LoadAutoDestroyEffect(this.startEffectFR, () =>
                    {
                        this.OnFinishStartEffect();
                    });
                }
                else
                {
                    this.LoadAutoDestroyEffect(this.startEffect, () =>
                    {
                        this.OnFinishStartEffect();
                    });
                }
                // The timer is attached to the autoBattle object before the controller loop below,
                // so it exists by the time the controllers are initialised.
                PvpTimer pvpTimer = this.autoBattle.AddComponent<PvpTimer>();
                pvpTimer.Init(context);

                break;
            default:
                // An unknown type only logs; the controllers below are still initialised, but no
                // units or start effect are loaded.
                Debug.LogError(Localization.getText("debug_13_3") + this._startData.battleType);
                break;
        }
        // Every AutoBattleController on the autoBattle object gets the same context and UI, plus a
        // flag that is true only for Pvp. If two controllers share the same isPlayer value, the
        // later one in the array overwrites the earlier in the context slot.
        AutoBattleController[] aubs = this.autoBattle.GetComponents<AutoBattleController>();
        foreach (AutoBattleController aub in aubs)
        {
            aub.Init(this._battleContext, this._battleContext.ui, this._startData.battleType == BattleType.Pvp);
            // isPlayerフラグによりプレイヤー側、敵側の自動操作を使い分ける
            if (aub.isPlayer)
            {
                context.playerBattleController = aub;
            }
            else
            {
                context.enemyBattleController = aub;
            }
        }
    }

    /// <summary>
    /// Spawns one special-mode enemy at the x of pos, with y and z taken from playArea so it stands
    /// on the battle line. Example: pos (40, 2, 7) with playArea at (0, 0, 1) places it at (40, 0,
    /// 1).
    /// </summary>
    public void LoadSpModeEnemy(BattleUnitData_SpEnemy enemyData, Vector3 pos)
    {
        // The prefab's own transform is moved to the target point and then handed to AddChild as
        // the spawn transform.
        Transform pendingEnemyPos = enemyData.prefab.transform;
        pendingEnemyPos.position = new Vector3(pos.x, this.playArea.transform.position.y, this.playArea.transform.position.z);

        GameObject gameObject = GameObjectUtility.AddChild(this.playArea, enemyData.prefab, pendingEnemyPos);
        gameObject.layer = LayerMask.NameToLayer("Unit");
        BattleUnit battleUnit = gameObject.GetComponent<BattleUnit>();
        BattleUnitMode loadMode = BattleUnitMode.Normal;

        // Only a boss flagged forceAppear plays its entrance (Appear); every other enemy starts
        // fighting at once in Normal mode.
        if (enemyData.forceAppear && enemyData.parameter.type == EnemyType.Boss)
        {
            loadMode = BattleUnitMode.Appear;
        }

        battleUnit.Init(UnitType.Enemy, enemyData.parameter, this._battleContext, loadMode, true);

        if (this.useLookAtCamera)
        {
            var mainCameraTransform = this._battleContext.mainCamera.transform;
            var lookAt = gameObject.AddComponent<LookAt>();
            lookAt.target = mainCameraTransform;
        }
    }

    /// <summary>
    /// Spawns the party into the stage's player slots. playerParameters is sized by slot count, so
    /// a null player or a slot with no player leaves a null entry. The loop stops at the shorter
    /// array; with 5 players and 4 slots, only the first 4 spawn.
    /// </summary>
    private void LoadPlayers()
    {
        var mainCameraTransform = this._battleContext.mainCamera.transform;
        var playerPositions = this._battleContext.stage.playersPosition;
        this._battleContext.playerParameters = new BattleUnitRuntimeParameter[playerPositions.Length];

        for (int i = 0; i < this._startData.players.Length && i < playerPositions.Length; i++)
        {
            if (_startData.players[i] == null)
            {
                continue;
            }

            GameObject gameObject = GameObjectUtility.AddChild(this.playArea, this._startData.players[i].prefab, playerPositions[i]);
            gameObject.layer = LayerMask.NameToLayer("Unit");
            BattleUnit battleUnit = gameObject.GetComponent<BattleUnit>();
            // Players start Inactive and only begin acting when StartWave or StartSpMode switches
            // their brains.
            battleUnit.Init(UnitType.Player, this._startData.players[i].parameter, this._battleContext, BattleUnitMode.Inactive, true);

            if (this.useLookAtCamera)
            {
                var lookAt = gameObject.AddComponent<LookAt>();
                lookAt.target = mainCameraTransform;
            }

            this._playerIndexes[battleUnit] = i;
            // Kept by slot index so the regeneration methods can reuse and rescale the same
            // runtime parameter object on continue.
            this._battleContext.playerParameters[i] = battleUnit.unitContext.parameter;
        }
    }

    /// <summary>
    /// Same as LoadPlayers but using the special-mode slots, and it also spawns the two friend
    /// parties into their own slot arrays.
    /// </summary>
    private void LoadSpModePlayers()
    {
        var mainCameraTransform = this._battleContext.mainCamera.transform;
        var playerPositions = this._battleContext.stage.spModePosition.playersPosition;
        this._battleContext.playerParameters = new BattleUnitRuntimeParameter[playerPositions.Length];

        for (int i = 0; i < this._startData.players.Length && i < playerPositions.Length; i++)
        {
            if (_startData.players[i] == null)
            {
                continue;
            }

            GameObject gameObject = GameObjectUtility.AddChild(this.playArea, this._startData.players[i].prefab, playerPositions[i]);
            gameObject.layer = LayerMask.NameToLayer("Unit");
            BattleUnit battleUnit = gameObject.GetComponent<BattleUnit>();
            battleUnit.Init(UnitType.Player, this._startData.players[i].parameter, this._battleContext, BattleUnitMode.Inactive, true);

            if (this.useLookAtCamera)
            {
                var lookAt = gameObject.AddComponent<LookAt>();
                lookAt.target = mainCameraTransform;
            }

            this._playerIndexes[battleUnit] = i;
            this._battleContext.playerParameters[i] = battleUnit.unitContext.parameter;
        }

        // フレンドパーティの出現
        Transform[] friendPositions1 = this._battleContext.stage.spModePosition.friendPosition1;
        Transform[] friendPositions2 = this._battleContext.stage.spModePosition.friendPosition2;

        for (int i = 0; i < this._startData.friendParty1.Length && i < friendPositions1.Length; i++)
        {
            if (_startData.friendParty1[i] == null)
            {
                continue;
            }

            GameObject gameObject = GameObjectUtility.AddChild(this.playArea, this._startData.friendParty1[i].prefab, friendPositions1[i]);
            gameObject.layer = LayerMask.NameToLayer("Unit");
            BattleUnit battleUnit = gameObject.GetComponent<BattleUnit>();
            battleUnit.Init(UnitType.Player, this._startData.friendParty1[i].parameter, this._battleContext, BattleUnitMode.Inactive, true);
            // Friend units get a switcher configured from their own parameters: how often they try
            // a skill and the chance that the skill fires.
            PartnerSkillModeSwitcher invocator = battleUnit.gameObject.AddComponent<PartnerSkillModeSwitcher>();
            invocator.skillIntervalTime = this._startData.friendParty1[i].parameter.skillIntervalTime;
            invocator.invokeSkillProbability = this._startData.friendParty1[i].parameter.invokeSkillProbability;

            if (this.useLookAtCamera)
            {
                var lookAt = gameObject.AddComponent<LookAt>();
                lookAt.target = mainCameraTransform;
            }

            // Friends are keyed by their own unit but store their party-local index, so indexes 0,
            // 1, ... repeat across the player and friend groups; they get no playerParameters
            // entry.
            this._playerIndexes[battleUnit] = i;
        }

        for (int i = 0; i < this._startData.friendParty2.Length && i < friendPositions2.Length; i++)
        {
            if (_startData.friendParty2[i] == null)
            {
                continue;
            }

            GameObject gameObject = GameObjectUtility.AddChild(this.playArea, this._startData.friendParty2[i].prefab, friendPositions2[i]);
            gameObject.layer = LayerMask.NameToLayer("Unit");
            BattleUnit battleUnit = gameObject.GetComponent<BattleUnit>();
            battleUnit.Init(UnitType.Player, this._startData.friendParty2[i].parameter, this._battleContext, BattleUnitMode.Inactive, true);
            PartnerSkillModeSwitcher invocator = battleUnit.gameObject.AddComponent<PartnerSkillModeSwitcher>();
            invocator.skillIntervalTime = this._startData.friendParty2[i].parameter.skillIntervalTime;
            invocator.invokeSkillProbability = this._startData.friendParty2[i].parameter.invokeSkillProbability;

            if (this.useLookAtCamera)
            {
                var lookAt = gameObject.AddComponent<LookAt>();
                lookAt.target = mainCameraTransform;
            }

            this._playerIndexes[battleUnit] = i;
        }
    }

    #region プレイヤーの位置を再初期化

    /// <summary>
    /// Moves each living player back to the slot it was spawned in, looked up through
    /// _playerIndexes; used before a new wave loads.
    /// </summary>
    private void ResetPositionPlayers()
    {
        var playerPositions = this._battleContext.stage.playersPosition;
        foreach (var player in this._battleContext.players)
        {
            int index = this._playerIndexes[player];
            Transform playerPosition = playerPositions[index];
            player.transform.position = playerPosition.position;
        }
    }
    /// <summary>
    /// Returns each enemy to its original slot and resets its drop-item count; used on continue for
    /// the normal battle types.
    /// </summary>
    private void ResetPositionNormalEnemies()
    {
        var enemyPositions = this._battleContext.stage.enemiesPosition;
        foreach (var enemy in this._battleContext.enemies)
        {
            int index = this._enemyIndexes[enemy];
            Transform enemyPosition = enemyPositions[index];
            enemy.transform.position = enemyPosition.position;

            enemy.unitContext.parameter.ResetDropItemCount();
        }
    }
    #endregion プレイヤーの位置を再初期化

    #region バトルロード用メソッド

    /// <summary>
    /// 次のWaveに武将が含まれているか
    /// </summary>
    /// <returns></returns>
    private bool ExistsBossInNextWave()
    {
        if (this._battleContext.startData.waveCount <= this._battleContext.waveNumber)
        {
            return false;
        }

        var wave = this._startData.waves[this._battleContext.waveNumber];
        foreach (var enemyData in wave.enemies)
        {
            if (enemyData.parameter.type == EnemyType.Boss)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Loads the next wave: it advances waveNumber, sets that wave's drop items, maybe adds the
    /// optional enemy, then spawns each enemy into enemiesPosition by running index. mode is the
    /// requested start mode, and isVisibleBoss false hides boss units.
    /// </summary>
    private void LoadNormalEnemies(BattleUnitMode mode, bool isVisibleBoss = true)
    {
        //カメラ設定
        var mainCameraTransform = this._battleContext.mainCamera.transform;

        //エネミーの出現位置
        var enemyPositions = this._battleContext.stage.enemiesPosition;

        //エネミーの構造体配列
        var waves = this._startData.waves;

        //現在のwave数を１増やして、１ウェーブ内の敵達の配列を作る
        this._battleContext.waveNumber++;
        // waveNumber is 1-based after the increment; the first call on a fresh context reads
        // waves[0].
        var wave = waves[this._battleContext.waveNumber - 1];
        var enemyDatas = new List<BattleUnitData>(wave.enemies);

        this._battleContext.currentDropItems = wave.dropItems;

        if (wave.optionalEnemy != null)
        {
            // The optional enemy joins by percentage roll. It is marked isOption on the shared
            // wave data and appended last, so it takes the slot after the regular enemies.
            if (RandomUtility.IsHitPercent(wave.optionalEnemyAppearProbability))
            {
                wave.optionalEnemy.parameter.isOption = true;
                enemyDatas.Add(wave.optionalEnemy);
            }
        }

        //出現準備
        int index = 0;
        // index only advances for non-null entries, so nulls don't consume a slot. Example: [A,
        // null, B] puts A in slot 0 and B in slot 1.
        foreach (var enemyData in enemyDatas)
        {
            if (enemyData == null)
            {
                continue;
            }

            GameObject gameObject = GameObjectUtility.AddChild(this.playArea, enemyData.prefab, enemyPositions[index]);
            gameObject.layer = LayerMask.NameToLayer("Unit");
            BattleUnit battleUnit = gameObject.GetComponent<BattleUnit>();

            BattleUnitMode loadMode = mode;

            // In Appear mode only bosses play the entrance; the others wait Inactive until
            // StartWave switches every brain to Normal.
            if (mode == BattleUnitMode.Appear && enemyData.parameter.type != EnemyType.Boss)
            {
                loadMode = BattleUnitMode.Inactive;
            }

            // A boss is hidden only when isVisibleBoss is false; non-bosses are always visible.
            var isVisible = isVisibleBoss || !(enemyData.parameter.type == EnemyType.Boss);

            // With auto battle on, entrances are skipped: every enemy loads Inactive and visible
            // whatever mode was requested.
            if (this._battleContext.autoBattleEnabled == true)
            {
                loadMode = BattleUnitMode.Inactive;
                isVisible = true;
            }

            battleUnit.Init(UnitType.Enemy, enemyData.parameter, this._battleContext, loadMode, isVisible);

            if (this.useLookAtCamera == true)
            {
                // カメラに向かせる
                var lookAt = gameObject.AddComponent<LookAt>();
                lookAt.target = mainCameraTransform;
            }

            this._enemyIndexes[battleUnit] = index;
            index++;
        }
    }

    /// <summary>
    /// Creates a one-shot effect under the surface effect camera. AutoDestoryAnimation raises
    /// OnDestoryObject when the effect removes itself, and most flow steps (start, lose) are
    /// chained through that callback. If AddChild returns null, nothing is attached and the
    /// callback is never registered.
    /// </summary>
    private void LoadAutoDestroyEffect(GameObject effect, Action callback = null)
    {
        var instance = GameObjectUtility.AddChild(this._battleContext.surfaceEffectCamera, effect);
        if (instance == null)
        {
            return;
        }

        instance.transform.rotation = Quaternion.identity;

        var autoDestroy = instance.AddComponent<AutoDestoryAnimation>();
        if (callback != null)
        {
            autoDestroy.OnDestoryObject += callback;
        }
    }

    /// <summary>
    /// フィーバー開始時のエフェクトはアニメーションコンポーネント直指定でアニメ終了検知する
    /// </summary>
    /// <param name="effect"></param>
    /// <param name="callback"></param>
    private void LoadEffect(GameObject effect, Action callback = null)
    {
        var instance = GameObjectUtility.AddChild(this._battleContext.surfaceEffectCamera, effect);
        instance.transform.rotation = Quaternion.identity;
        if (callback != null)
        {
            StartCoroutine(CallbackOnFinishAnimation(instance, callback));
        }
    }

    /// <summary>
    /// Fever banner on the 2D GUI layer; its coroutine, not an animation event, removes it and
    /// starts the fever countdown.
    /// </summary>
    private void LoadFeverEffect(GameObject effect)
    {
        var instance = GameObjectUtility.AddChild(_battleContext.surfaceEffectCamera, effect);
        instance.layer = Config.LAYER_2DGUI;
        instance.transform.rotation = Quaternion.identity;
        StartCoroutine(FeverTimeFinishAnimation(instance));
    }

    /// <summary>
    /// Checks once per frame. Since StartCoroutine runs up to the first yield at once, an effect
    /// whose animation isn't playing fires the callback during the LoadEffect call itself.
    /// </summary>
    private IEnumerator CallbackOnFinishAnimation(GameObject go, Action callback)
    {
        while (go.animation.isPlaying)
        {
            yield return 0f;
        }
        callback();
    }

    /// <summary>
    /// After a fixed 1.85 s the banner is destroyed, the fever count UI is shown, and the fever
    /// component starts counting time.
    /// </summary>
    private IEnumerator FeverTimeFinishAnimation(GameObject go)
    {
        yield return new WaitForSeconds(1.85f);
        Destroy(go);
        go = null;
        this._battleContext.ui.ShowFeverModeCount(true);
        this._battleContext.battleFeverComponent.timeCountStart = true;
    }

    #endregion バトルロード用メソッド

    #region イベントハンドラ

    /// <summary>
    /// ゲームスタート時のエフェクトアニメーションが終了した時に呼ばれる
    /// </summary>
    private void OnFinishStartEffect()
    {
        if (this._startData.battleType == BattleType.Competition || this._startData.battleType == BattleType.Joint)
        {
            StartSpMode();
            return;
        }
        // ボスがいるかどうか
        bool isBossExists = false;
        foreach (var enemy in this._battleContext.enemies)
        {
            if (enemy.unitContext.initialParameter.type != EnemyType.Boss)
            {
                //敵がボスかどうか
                continue;
            }
            if (this._battleContext.autoBattleEnabled == false)
            {
                enemy.brain.StartAnime();
            }
            isBossExists = true;
        }

        // Pvp HP bars are initialised here, after both sides have spawned and the opening effect
        // has finished.
        if (this._startData.battleType == BattleType.Pvp)
        {
            this._battleContext.ui.playerUnitHpBar.Init(this._battleContext, UnitType.Player);
            this._battleContext.ui.enemyUnitHpBar.Init(this._battleContext, UnitType.PvpEnemy);
        }
        //ボスであるかどうかを判断して分岐する
        if (!isBossExists)
        {
            StartWave();
            return;
        }
        //ボスBGMを流す
        PlayBossBgm();
        // OnFinishBossUnitAppear unsubscribes itself, so this handler runs once per entrance.
        this._battleContext.OnFinishBossAppear += this.OnFinishBossUnitAppear;
    }

    /// <summary>
    /// Starts combat for a wave: it notifies the context, then switches every brain to Normal,
    /// re-enables the auto battle button and moves targeting on. If keepInactiveOnStartWave is set,
    /// the flag is consumed, and only the notice goes out while units stay as they were.
    /// </summary>
    private void StartWave()//enemyをバトルから稼働可能にする
    {
        this._battleContext.NoticeStartWave();

        if (this._battleContext.keepInactiveOnStartWave == true)
        {
            this._battleContext.keepInactiveOnStartWave = false;
            return;
        }

        foreach (var brain in this._battleContext.brains)
        {
            brain.SwitchMode(BattleUnitMode.Normal);
        }

        // 自動バトルボタンをここでアクティブにしています
        if (this._battleContext.ui.autoBattleButton.activeSelf && this._battleContext.canAutoBattle) // 無効になってる時はアクティブにしない
        {
            this._battleContext.ui.autoBattleButton.GetComponent<BoxCollider>().enabled = true;
            this._battleContext.ui.autoBattleButton.GetComponentInChildren<UISprite>().color = Color.white;
            this._battleContext.ui.autoBattleButton.GetComponentInChildren<UIGradientLabel>().color = Color.white;
        }


        var targetHander = this._battleContext.targetHander;
        targetHander.ChangeNext();
    }

    /// <summary>
    /// Begins the special mode: players switch to SpModeNormal, and a distance counter plus a
    /// SpModeBattleManager are added to this object. The manager is given this loader, the counter
    /// and the enemy loop setting. Both are stored on the context for the other special-mode parts
    /// to reach.
    /// </summary>
    private void StartSpMode()
    {
        this._battleContext.NoticeStartWave();
        this._battleContext.ui.PauseButton.SetActive(true);
        foreach (var player in this._battleContext.players)
        {
            player.brain.SwitchMode(BattleUnitMode.SpModeNormal);
        }

        // スペシャルモード用の距離カウンター
        var distanceCounter = this.gameObject.AddComponent<SpModeDistanceCounter>();
        distanceCounter.Init(this._battleContext);

        var spModeBattleManager = this.gameObject.AddComponent<SpModeBattleManager>();
        spModeBattleManager.Init(this._battleContext, this, distanceCounter, this._startData.enemyLoop);


        this._battleContext.spDisCounter = distanceCounter;
        this._battleContext.spBattleMgr = spModeBattleManager;
        this._battleContext.canDropFeverItem = true;

        this._battleContext.ui.ShowSpModeCount();
    }

    /// <summary>
    /// Resumes Competition after a continue without new components: the manager and counter from
    /// StartSpMode stay in place. Fever item drops are turned off and fever is forced on through
    /// NoticeFever(true).
    /// </summary>
    private void ContinueSpMode()
    {
        this._battleContext.NoticeStartWave();
        this._battleContext.ui.PauseButton.SetActive(true);

        foreach (var player in this._battleContext.players)
        {
            player.brain.SwitchMode(BattleUnitMode.SpModeNormal);
        }

        this._battleContext.canDropFeverItem = false;
        this._battleContext.battleFeverComponent.NoticeFever(true);
    }

    /// <summary>
    /// Runs on every wave end. It greys out the auto battle button and deactivates all brains. A
    /// retired battle stops there. A win on the last wave queues the win effect, whose animation
    /// end reports the win; a loss queues the lose effect. A non-final win does nothing more, since
    /// the context's interval event leads to OnFinishWaveInterval.
    /// </summary>
    private void OnFinishWave(bool isWin)
    {
        if (this._battleContext.ui.autoBattleButton.activeSelf)
        {
            //自動バトルボタンをここで非アクティブにしています
            this._battleContext.ui.autoBattleButton.GetComponent<BoxCollider>().enabled = false;
            this._battleContext.ui.autoBattleButton.GetComponentInChildren<UISprite>().color = Color.gray;
            this._battleContext.ui.autoBattleButton.GetComponentInChildren<UIGradientLabel>().color = Color.gray;
        }

        foreach (var brain in this._battleContext.brains)
        {
            brain.SwitchMode(BattleUnitMode.Inactive);
        }
        if (this._battleContext.isRetired == true)
        {
            return;
        }
        // waveCount == waveNumber means the wave just finished was the last one loaded. Example: 3
        // waves, finishing wave 3 gives a final win.
        if (isWin && this._battleContext.startData.waveCount == this._battleContext.waveNumber)
        {
            // Effects start 0.1 s later through the shared coroutine helper; "en" and any unlisted
            // language share the English effect.
            Singleton<CoroutineUtility>.Instance.WaitAndExecute(0.1f, () =>
            {
                switch (Localization.getLanguageCode())
                {
                    case "en":
                    default:
                        LoadEffect(this.winEffect, this._battleContext.NoticeWinBattle);
                        break;
                    case "de":
                        LoadEffect(this.winEffectDE, this._battleContext.NoticeWinBattle);
                        break;
                    case "fr":
                        LoadEffect(this.winEffectFR, this._battleContext.NoticeWinBattle);
                        break;
                }
            });

            // Unsubscribing after the final win keeps a later wave-end event from queuing a second
            // win effect.
            this._battleContext.OnFinishWave -= this.OnFinishWave;
        }
        else if (!isWin)
        {
            Singleton<CoroutineUtility>.Instance.WaitAndExecute(0.1f, () =>
            {
                switch (Localization.getLanguageCode())
                {
                    case "en":
                    default:
                        this.LoadAutoDestroyEffect(this.loseEffect, this._battleContext.NoticeLoseBattle);
                        break;
                    case "de":
                        this.LoadAutoDestroyEffect(this.loseEffectDE, this._battleContext.NoticeLoseBattle);
                        break;
                    case "fr":
                        this.LoadAutoDestroyEffect(this.loseEffectFR, this._battleContext.NoticeLoseBattle);
                        break;
                }
            });

            // Only Pvp detaches on a loss; other types stay subscribed, so they still receive
            // wave-end events after continue.
            if (this._battleContext.battleType == BattleType.Pvp)
            {
                this._battleContext.OnFinishWave -= this.OnFinishWave;
            }
        }
    }

    /// <summary>
    /// Loads a non-boss follow-up wave: it resets the wave state, returns players to their slots
    /// and spawns the enemies Inactive, then plays the start effect, which ends in StartWave.
    /// </summary>
    private void RestartWave()
    {
        this._battleContext.NoticeInitWave();

        this.ResetPositionPlayers();
        this.LoadNormalEnemies(BattleUnitMode.Inactive);

        if (Localization.getLanguageCode() == "fr")
        {
            this.LoadAutoDestroyEffect(this.startEffectFR, () =>
                {
                    this.StartWave();
                });
        }
        else
        {
            this.LoadAutoDestroyEffect(this.startEffect, () =>
                {
                    this.StartWave();
                });
        }
        // Called by name, so renaming ResetCamera silently breaks this; a 0 delay still defers it
        // rather than running it now.
        this.Invoke("ResetCamera", 0f);
    }

    /// <summary>
    /// スペシャルモードのウェーブが終了した時
    /// </summary>
    private void OnFinishBattleSpMode()
    {
        this._battleContext.ui.PauseButton.SetActive(false);
        foreach (var brain in this._battleContext.brains)
        {
            brain.SwitchMode(BattleUnitMode.Inactive);
        }

        this._battleContext.spBattleMgr.allowEnemyAppear = false;

        switch (Localization.getLanguageCode())
        {
            case "en":
            default:
                LoadAutoDestroyEffect(this.loseEffect, this._battleContext.NoticeLoseBattle);
                break;
            case "de":
                LoadAutoDestroyEffect(this.loseEffectDE, this._battleContext.NoticeLoseBattle);
                break;
            case "fr":
                LoadAutoDestroyEffect(this.loseEffectFR, this._battleContext.NoticeLoseBattle);
                break;
        }
    }


    private void ResetCamera()
    {
        this._battleContext.mainCamera.moveNow = true;
    }


    #endregion イベントハンドラ

    #region 武将

    /// <summary>
    /// Spawns the giant boss in Appear mode at the stage's boss slot and stores it on the context.
    /// It also subscribes OnFinishBossAppear, which plays the start effect when the entrance ends.
    /// </summary>
    private void LoadBoss()
    {
        BattleBossData data = this._startData.giantBoss;
        GameObject giantBossObject = GameObjectUtility.AddChild(playArea, data.prefab, this._battleContext.stage.giantBossPosition);
        giantBossObject.layer = LayerMask.NameToLayer("Unit");
        BattleBoss battleBoss = giantBossObject.GetComponent<BattleBoss>();
        battleBoss.Init(data.parameter, this._battleContext, BattleUnitMode.Appear);
        this._battleContext.giantBoss = battleBoss;
        this._battleContext.OnFinishBossAppear += this.OnFinishBossAppear;

        // The camera is fixed one frame later, after the units have been set up;
        // OnFinishBossAppear releases it.
        StartCoroutine(FixedCameraCorutine());
    }

    private void ResetPositionBoss()
    {
        this._battleContext.giantBoss.transform.position = this._battleContext.stage.giantBossPosition.position;
    }

    private IEnumerator FixedCameraCorutine()
    {
        yield return 0;

        this._battleContext.mainCamera.fixedCamera = true;
    }

    /// <summary>
    /// This handler is never removed, so it runs on every boss-appear event raised while this
    /// loader is alive.
    /// </summary>
    private void OnFinishBossAppear()
    {
        this._battleContext.mainCamera.fixedCamera = false;

        if (Localization.getLanguageCode() == "fr")
        {
            this.LoadAutoDestroyEffect(this.startEffectFR, () =>
                {
                    this.StartWave();
                });
        }
        else
        {
            this.LoadAutoDestroyEffect(this.startEffect, () =>
                {
                    this.StartWave();
                });
        }
    }

    #endregion 武将

    /// <summary>
    /// Runs between waves. It starts screen recording if not already recording, then either shows
    /// the boss warning and spawns a boss wave after bossAppearDelayTime, or loads a normal wave at
    /// once.
    /// </summary>
    private void OnFinishWaveInterval()
    {
        // 録画が始まっていなければここで開始する
        if (!Kamcord.IsRecording())
        {
            Kamcord.StartRecording();
        }

        // ボスありかどうか
        if (this.ExistsBossInNextWave())
        {
            this._battleContext.NoticeStartBossAppearUIEffect();
            if (this._battleContext.autoBattleEnabled == false)
            {
                // With auto battle on, the context is still notified, but the warning effect is
                // not shown.
                this.LoadAutoDestroyEffect(this.bossAppearUIEffect, null);
            }

            //遅延させてLoadBossUnitを呼ぶ
            this.Invoke("LoadBossUnit", bossAppearDelayTime);

        }
        else
        {
            this.RestartWave();
        }
    }

    /// <summary>
    /// Loads a wave that contains a boss. Bosses play their entrance in Appear mode, and the others
    /// wait Inactive, as LoadNormalEnemies decides. Boss BGM starts, and StartWave waits for the
    /// boss-appear event.
    /// </summary>
    private void LoadBossUnit()
    {
        this._battleContext.NoticeInitWave();
        this.ResetPositionPlayers();
        this.LoadNormalEnemies(BattleUnitMode.Appear);

        //ボスBGMを流す
        PlayBossBgm();

        this.Invoke("ResetCamera", 0f);

        // Removing before adding keeps the handler registered at most once, even if an earlier
        // subscription from OnFinishStartEffect is still there.
        this._battleContext.OnFinishBossAppear -= this.OnFinishBossUnitAppear;
        this._battleContext.OnFinishBossAppear += this.OnFinishBossUnitAppear;

        // Auto battle loads every enemy Inactive with no entrance, so the start effect is played
        // directly instead of waiting for the boss.
        if(this._battleContext.autoBattleEnabled == true)
        {
            OnSkipBossUnitAppear();
        }
    }

    private void OnSkipBossUnitAppear()
    {
        if (Localization.getLanguageCode() == "fr")
        {
            this.LoadAutoDestroyEffect(this.startEffectFR, () =>
                {
                    this.StartWave();
                });
        }
        else
        {
            this.LoadAutoDestroyEffect(this.startEffect, () =>
                {
                    this.StartWave();
                });
        }
    }

    /// <summary>
    /// One-shot handler: it unsubscribes itself before starting the wave.
    /// </summary>
    private void OnFinishBossUnitAppear()
    {
        this._battleContext.OnFinishBossAppear -= this.OnFinishBossUnitAppear;
        this.StartWave();
    }

    // コンティニュー時にユニットを再配置してバトルを再開する
    public void Continue(BattleContinueModel continueData)
    {
        this._battleContext.NoticeContinue();

        // バトルタイプ別の再生成
        switch (this._startData.battleType)
        {
            case BattleType.Normal:
            case BattleType.Daily:
            case BattleType.Tower:
                this.RegenerationPlayers(continueData);
                this.ResetPositionNormalEnemies();
                break;
            case BattleType.Boss:
                this.RegenerationPlayers(continueData);
                this.ResetPositionBoss();
                break;
            case BattleType.Joint:
                this.RegenerationPlayersOfJoint(continueData);
                this.ResetPositionNormalEnemiesOfCompetition();
                break;
            case BattleType.Competition:
                this.RegenerationPlayersOfCompetition(continueData);
                this.ResetPositionNormalEnemiesOfCompetition();
                break;
            case BattleType.Mass:
                this.RegenerationPlayers(continueData);
                this.ResetPositionNormalEnemies();
                break;
        }

        // EnemyとBossの処理
        this.StartCoroutine(this.StartContinueCoroutine());
    }

    /// <summary>
    /// Waits one frame so the units respawned by Continue exist before the camera reset and the
    /// mode switch.
    /// </summary>
    private IEnumerator StartContinueCoroutine()
    {
        yield return 0;

        this.ResetCamera();

        switch (this._startData.battleType)
        {
            case BattleType.Competition:
                this.ContinueSpMode();
                break;
            default:
                this.StartWave();
                break;
        }
    }

    /// <summary>
    /// Respawns every player in its original slot, reusing the runtime parameter objects saved in
    /// LoadPlayers. HP becomes the start HP times recoveryVolume / 100, truncated: recoveryVolume
    /// 50 with hp 1001 gives 500. Skill count is rarity + skillUpCount, and item counters and skill
    /// recovery are cleared. A ContinuePowerupComponent is added to each player. The _playerIndexes
    /// map is rebuilt from scratch.
    /// </summary>
    private void RegenerationPlayers(BattleContinueModel continueData)
    {
        var mainCameraTransform = this._battleContext.mainCamera.transform;
        var playerPositions = this._battleContext.stage.playersPosition;
        var param = continueData.recoveryVolume / 100f;
        this._playerIndexes.Clear();
        var endData = this._battleContext.endData;

        for (int i = 0; i < this._startData.players.Length && i < playerPositions.Length; i++)
        {
            if (this._startData.players[i] == null)
            {
                continue;
            }

            GameObject gameObject = GameObjectUtility.AddChild(this.playArea, this._startData.players[i].prefab, playerPositions[i]);
            gameObject.layer = LayerMask.NameToLayer("Unit");

            BattleUnit battleUnit = gameObject.GetComponent<BattleUnit>();

            //コンティニュー前HP回復率 * データ上で設定されているパラメータをランタイムパラで格納
            var initalParameter = this._startData.players[i].parameter;
            var runtimeParameter = this._battleContext.playerParameters[i];
            runtimeParameter.hp = (int)(initalParameter.hp * param);
            // Skill stock is rebuilt from the base values, not carried over; rarity 4 with
            // skillUpCount 1 gives 5.
            runtimeParameter.skillCount = initalParameter.rarity + initalParameter.skillUpCount;

            if (initalParameter.hasEsotericSkill)
            {
                // 必殺技ボーナスが設定されている場合は1固定
                runtimeParameter.ultraSkillPower = 1;
            }
            else
            {
                runtimeParameter.ultraSkillPower = 0;
            }

            runtimeParameter.powerRecoveryItemCount = 0;
            runtimeParameter.allPowerRecoveryItemCount = 0;
            runtimeParameter.hpRecoveryItemCount = 0;
            runtimeParameter.skillRecover = false;
            battleUnit.Init(UnitType.Player, initalParameter, runtimeParameter, this._battleContext, BattleUnitMode.Inactive, true);

            if (this.useLookAtCamera)
            {
                var lookAt = gameObject.AddComponent<LookAt>();
                lookAt.target = mainCameraTransform;
            }

            battleUnit.gameObject.AddComponent<ContinuePowerupComponent>().Init(battleUnit);

            this._playerIndexes[battleUnit] = i;
        }

    }

    /// <summary>
    /// Respawns Competition players 5 units behind the distance reached, already in Normal mode.
    /// The slot transform's x is rewritten to competitionDistance - 5 before spawning; distance 120
    /// puts players at x 115, while ResetPositionNormalEnemiesOfCompetition puts enemies at 125.
    /// </summary>
    private void RegenerationPlayersOfCompetition(BattleContinueModel continueData)
    {
        var mainCameraTransform = this._battleContext.mainCamera.transform;
        var playerPositions = this._battleContext.stage.playersPosition;
        var param = continueData.recoveryVolume / 100f;
        this._playerIndexes.Clear();
        var endData = this._battleContext.endData;

        var playerPosition = endData.competitionDistance;
        for (int i = 0; i < this._startData.players.Length && i < playerPositions.Length; i++)
        {
            if (this._startData.players[i] == null)
            {
                continue;
            }

            var warpTransform = playerPositions[i];
            warpTransform.position = new Vector3(playerPosition - 5, playerPositions[i].position.y, playerPositions[i].position.z);

            GameObject gameObject = GameObjectUtility.AddChild(this.playArea, this._startData.players[i].prefab, warpTransform);
            gameObject.layer = LayerMask.NameToLayer("Unit");

            BattleUnit battleUnit = gameObject.GetComponent<BattleUnit>();

            var initalParameter = this._startData.players[i].parameter;
            var runtimeParameter = this._battleContext.playerParameters[i];

            //コンティニュー前HP回復率 * 強さ戦の際のスキルカウント値をランタイムパラで格納
            runtimeParameter.hp = (int)(initalParameter.hp * param);
            // Keeps whichever is larger, the base count or what was left. Base 3 + up 1 = 4
            // against 2 remaining gives 4; against 6 remaining it keeps 6.
            runtimeParameter.skillCount = Mathf.Max(initalParameter.skillCount + initalParameter.skillUpCount, runtimeParameter.skillCount);
            runtimeParameter.powerRecoveryItemCount = 0;
            runtimeParameter.allPowerRecoveryItemCount = 0;
            runtimeParameter.hpRecoveryItemCount = 0;
            battleUnit.Init(UnitType.Player, initalParameter, runtimeParameter, this._battleContext, BattleUnitMode.Normal, true);

            if (this.useLookAtCamera)
            {
                var lookAt = gameObject.AddComponent<LookAt>();
                lookAt.target = mainCameraTransform;
            }

            this._playerIndexes[battleUnit] = i;
        }

    }

    /// <summary>
    /// Like the Competition version, but only HP is rescaled for players, and friend parties are
    /// respawned at the same x from fresh parameters.
    /// </summary>
    private void RegenerationPlayersOfJoint(BattleContinueModel continueData)
    {
        var mainCameraTransform = this._battleContext.mainCamera.transform;
        var playerPositions = this._battleContext.stage.playersPosition;
        var param = continueData.recoveryVolume / 100f;
        this._playerIndexes.Clear();
        var endData = this._battleContext.endData;

        var playerPosition = endData.competitionDistance;
        for (int i = 0; i < this._startData.players.Length && i < playerPositions.Length; i++)
        {
            if (this._startData.players[i] == null)
            {
                continue;
            }

            var warpTransform = playerPositions[i];
            warpTransform.position = new Vector3(playerPosition - 5, playerPositions[i].position.y, playerPositions[i].position.z);

            GameObject gameObject = GameObjectUtility.AddChild(this.playArea, this._startData.players[i].prefab, warpTransform);
            gameObject.layer = LayerMask.NameToLayer("Unit");

            BattleUnit battleUnit = gameObject.GetComponent<BattleUnit>();

            var initalParameter = this._startData.players[i].parameter;
            var runtimeParameter = this._battleContext.playerParameters[i];
            runtimeParameter.hp = (int)(initalParameter.hp * param); //回復率を乗算
            battleUnit.Init(UnitType.Player, initalParameter, runtimeParameter, this._battleContext, BattleUnitMode.Normal, true);

            if (this.useLookAtCamera)
            {
                var lookAt = gameObject.AddComponent<LookAt>();
                lookAt.target = mainCameraTransform;
            }

            this._playerIndexes[battleUnit] = i;
        }

        // フレンドパーティの出現
        Transform[] friendPositions1 = this._battleContext.stage.spModePosition.friendPosition1;
        Transform[] friendPositions2 = this._battleContext.stage.spModePosition.friendPosition2;

        for (int i = 0; i < this._startData.friendParty1.Length && i < friendPositions1.Length; i++)
        {
            if (this._startData.friendParty1[i] == null)
            {
                continue;
            }

            //フレンドの限界距離を超えている場合は再出現させない
            if (this._startData.friendParty1[i].parameter.friendMaxDistance < endData.competitionDistance)
            {
                continue;
            }

            var warpTransform = friendPositions1[i];
            warpTransform.position = new Vector3(playerPosition - 5, friendPositions1[i].position.y, friendPositions1[i].position.z);

            GameObject gameObject = GameObjectUtility.AddChild(this.playArea, this._startData.friendParty1[i].prefab, warpTransform);
            gameObject.layer = LayerMask.NameToLayer("Unit");
            BattleUnit battleUnit = gameObject.GetComponent<BattleUnit>();
            battleUnit.Init(UnitType.Player, this._startData.friendParty1[i].parameter, this._battleContext, BattleUnitMode.Normal, true);

            if (this.useLookAtCamera)
            {
                var lookAt = gameObject.AddComponent<LookAt>();
                lookAt.target = mainCameraTransform;
            }

            this._playerIndexes[battleUnit] = i;
        }

        for (int i = 0; i < this._startData.friendParty2.Length && i < friendPositions2.Length; i++)
        {
            if (this._startData.friendParty2[i] == null)
            {
                continue;
            }

            if (this._startData.friendParty2[i].parameter.friendMaxDistance < endData.competitionDistance)
            {
                continue;
            }

            var warpTransform = friendPositions2[i];
            warpTransform.position = new Vector3(playerPosition - 5, friendPositions2[i].position.y, friendPositions2[i].position.z);

            GameObject gameObject = GameObjectUtility.AddChild(this.playArea, this._startData.friendParty2[i].prefab, warpTransform);
            gameObject.layer = LayerMask.NameToLayer("Unit");
            BattleUnit battleUnit = gameObject.GetComponent<BattleUnit>();
            battleUnit.Init(UnitType.Player, this._startData.friendParty2[i].parameter, this._battleContext, BattleUnitMode.Normal, true);

            if (this.useLookAtCamera)
            {
                var lookAt = gameObject.AddComponent<LookAt>();
                lookAt.target = mainCameraTransform;
            }

            this._playerIndexes[battleUnit] = i;
        }
    }

    /// <summary>
    /// 強さ計測や合流など、スペシャルモードを挟んで戦闘を行うケースで、敵を到達距離の先に再配置して動かす
    /// </summary>
    private void ResetPositionNormalEnemiesOfCompetition()
    {
        var endData = this._battleContext.endData;
        var playerPosition = endData.competitionDistance;
        foreach (var enemy in this._battleContext.enemies)
        {
            var enemyGameObject = enemy.gameObject;
            var warpTransform = enemyGameObject.transform;
            warpTransform.position = new Vector3(playerPosition + 5, enemyGameObject.transform.position.y, enemyGameObject.transform.position.z);

            enemy.brain.SwitchMode(BattleUnitMode.Normal);
        }
    }

    /// <summary>
    /// Plays the stage BGM from start data on the shared loader. With no loader or no clip nothing
    /// changes, so the current music keeps playing.
    /// </summary>
    private void playBGM()
    {
        if (this.bgmLoader == null)
        {
            return;
        }
        if (this._battleContext.startData.bgm == null)
        {
            return;
        }
        this.bgmLoader.clip = this._battleContext.startData.bgm;
        this.bgmLoader.Play();
    }

    /// <summary>
    /// Fever reuses the boss clip; FeverModeFinishes switches back through playBGM.
    /// </summary>
    private void FeverModeStarts()
    {
        this.LoadFeverEffect(feverTimeEffect);
        this.PlayBossBgm();
    }

    private void FeverModeFinishes()
    {
        this._battleContext.ui.ShowFeverModeCount(false);
        this.playBGM();
    }

    /// <summary>
    /// Shares bgmLoader with playBGM, so whichever is called last decides the track; with no loader
    /// or no boss clip, the current music keeps playing.
    /// </summary>
    private void PlayBossBgm()
    {
        if (this.bgmLoader == null)
        {
            return;
        }
        if (this._battleContext.startData.bossBgm == null)
        {
            return;
        }
        this.bgmLoader.clip = this._battleContext.startData.bossBgm;
        this.bgmLoader.Play();
    }

    /// <summary>
    /// The damage text factory is optional: without a prefab in settings, context.damageTextFactory
    /// is left unset.
    /// </summary>
    private void LoadDamageText()
    {
        if (this._battleContext.setting.damageText.damageTextPrefab == null)
        {
            return;
        }

        var factory = GameObjectUtility.AddChild("Damage Text Factory", playArea, this._battleContext.setting.damageText.damageTextPrefab);
        this._battleContext.damageTextFactory = factory.GetComponent<DamageTextFactory>();
    }

    #region Pvp初回実装

    /// <summary>
    /// Spawns the Pvp party into the normal player slots. It first shifts slot i left by i units
    /// (slot 2 moves from x 0 to -2) to stagger the team. Unlike LoadPlayers, both arrays are sized
    /// by player count rather than slot count, so every non-null player needs a slot.
    /// </summary>
    private void LoadPvpPlayers()
    {
        var mainCameraTransform = this._battleContext.mainCamera.transform;
        var playerPositions = this._battleContext.stage.playersPosition;

        // プレイヤーの位置のx座標をずらす
        for (int i = 0; i < playerPositions.Length; i++)
        {
            Transform enemyPosition = playerPositions[i];
            Vector3 position = enemyPosition.position;
            position.x -= i; // 複数人対戦の為、少しずつずらす
            enemyPosition.position = position;
        }

        // プレイヤーの生成
        this._battleContext.playerParameters = new BattleUnitRuntimeParameter[this._startData.players.Length];

        for (int i = 0; i < this._startData.players.Length; i++)
        {
            if (_startData.players[i] == null)
            {
                continue;
            }

            GameObject gameObject = GameObjectUtility.AddChild(this.playArea, this._startData.players[i].prefab, playerPositions[i]);
            gameObject.layer = LayerMask.NameToLayer("Unit");
            BattleUnit battleUnit = gameObject.GetComponent<BattleUnit>();
            battleUnit.Init(UnitType.Player, this._startData.players[i].parameter, this._battleContext, BattleUnitMode.Inactive, true);

            if (this.useLookAtCamera)
            {
                var lookAt = gameObject.AddComponent<LookAt>();
                lookAt.target = mainCameraTransform;
            }

            this._playerIndexes[battleUnit] = i;
            this._battleContext.playerParameters[i] = battleUnit.unitContext.parameter;
        }
    }

    /// <summary>
    /// Reuses the player slot transforms, already staggered by LoadPvpPlayers, and mirrors them to
    /// the far side: x becomes -(x - 3), and the x scale flips so units face left. Example: x -2
    /// becomes 5, and x 0 becomes 3. Pvp enemies are then spawned as UnitType.PvpEnemy, indexed in
    /// _enemyIndexes, with their parameters kept in pvpEnemyParameters.
    /// </summary>
    private void LoadPvpEnemies()
    {
        var mainCameraTransform = this._battleContext.mainCamera.transform;
        var enemyPositions = this._battleContext.stage.playersPosition;

        // 敵の位置のx座標を反転させる
        for (int i = 0; i < enemyPositions.Length; i++)
        {
            Transform enemyPosition = enemyPositions[i];
            Vector3 position = enemyPosition.position;
            Vector3 scale = enemyPosition.localScale;
            position.x = (position.x - 3) * -1; // 位置を反対側へ移す
            scale.x *= -1; // 反転
            enemyPosition.position = position;
            enemyPosition.localScale = scale;
        }

        // 敵の生成
        this._battleContext.pvpEnemyParameters = new BattleUnitRuntimeParameter[this._startData.pvpEnemies.Length];

        for (int i = 0; i < this._startData.pvpEnemies.Length; i++)
        {
            if (_startData.pvpEnemies[i] == null)
            {
                continue;
            }

            GameObject gameObject = GameObjectUtility.AddChild(this.playArea, this._startData.pvpEnemies[i].prefab, enemyPositions[i]);
            gameObject.layer = LayerMask.NameToLayer("Unit");
            BattleUnit battleUnit = gameObject.GetComponent<BattleUnit>();
            battleUnit.Init(UnitType.PvpEnemy, this._startData.pvpEnemies[i].parameter, this._battleContext, BattleUnitMode.Inactive, true);

            if (this.useLookAtCamera)
            {
                var lookAt = gameObject.AddComponent<LookAt>();
                lookAt.target = mainCameraTransform;
            }

            this._enemyIndexes[battleUnit] = i;
            this._battleContext.pvpEnemyParameters[i] = battleUnit.unitContext.parameter;
        }
    }

    #endregion Pvp初回実装
}
