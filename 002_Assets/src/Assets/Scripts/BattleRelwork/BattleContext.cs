/*
 * Holds the shared state of one battle (scene references, settings, party sets, counters) and acts
 * as an event hub that unit, UI and controller code subscribe to. Units enter through AddUnit,
 * which files each one into players or enemies and also into all. DieUnit or EscapeUnit later
 * drops a unit from its side set and informs every brain. RemoveUnit then drops it from all and,
 * once no unit of that type is left, raises the wave-end or mode-end event that battleType
 * selects. The Notice methods raise events, some after updating a flag or count, and the capture
 * methods take automatic screenshots for the achievement targets loaded by SetBattleAchieveList.
 * For PvP, NoticeStopPvpBattle halts both auto controllers, and CheckUnitInactive polls until
 * every unit is idle, then decides the wave by comparing the damage each side has taken.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Daldatra;

[Serializable]
public class BattleContext {
	public GameObject rootObject;
	/// <summary>
	/// Only when this is true does ApplyServerSetting copy the start data's server values over the
	/// page setting.
	/// </summary>
	public bool useServerValues;
	public bool isBossBattle;
	public BattleStage stage;
	public BattleCamera mainCamera;
	public BattleUI ui;
	public GameObject surfaceEffectCamera;
	public GameObject playArea;
	public bool useLookAtCamera;
	public BattleUnitRuntimeParameter[] playerParameters;	//プレイヤーの本来の上限HPなどの情報　（装備レア度の差分など）
	public BattleUnitRuntimeParameter[] pvpEnemyParameters;	//pvp敵の本来の上限HPなどの情報　（装備レア度の差分など）
	public BattleBoss giantBoss;
	public BattlePageSetting setting;
	public BattlePageRuntimeSetting runtimeSetting;
	public BattleStartData startData;
	public int waveNumber;
	public int rewardItemCount;
	public ItemData[] currentDropItems; // 楽屋一座
	public bool keepInactiveOnStartWave;	//BattleType.Normal以外でのStartWave用フラグ
	public int comboCount;	//*RawComboはserverでのみ使用
	public UnitSkillGenerator skillGenerator;
	public int competitionDistance;		//競争ギルドファイト
	public DamageTextFactory damageTextFactory;
	public bool isRetired;
	public bool isFeverTime;	//競争ギルドファイト
	public bool canDropFeverItem;	//競争ギルドファイト
	public BattleFeverComponent battleFeverComponent;		//競争ギルドファイト
	public BattleUnitBase currentTargetUnit;	//競争ギルドファイト,Pvp対象
	public TargetUnitHandler targetHander;		//競争ギルドファイト,Pvp対象
	public bool inAnotherWorld;
	public bool isBossAppearAnimationPlaying;
	/// <summary>
	/// Selects which end event RemoveUnit raises when a side runs out of units.
	/// </summary>
	public BattleType battleType;
	public SpModeDistanceCounter spDisCounter; // 期間限定モード
	public SpModeBattleManager spBattleMgr;	// 勝負モード
	/// <summary>
	/// These three lists stay null until SetBattleAchieveList receives a non-null achievement
	/// array, which is why every capture method checks for null first.
	/// </summary>
	public List<BattleAchievementModel> comboAchieveList; // アクティビティ コンボ実績
	public List<BattleAchievementModel> damageAchieveList; // アクティビティ ダメージ実績
	public List<BattleAchievementModel> bossAchieveList; // アクティビティ ボス実績
	public int comboCountEnemy;	//Pvp自動戦闘判定用
	public float timeRemaining;		// 残り制限時間
	public AutoBattleController playerBattleController;
	public AutoBattleController enemyBattleController;
	public bool autoBattleEnabled;
	public bool canAutoBattle;

	/// <summary>
	/// players and enemies hold the units still fighting on each side. all keeps dead or escaped
	/// units until RemoveUnit, so a unit can be in all without being in either side set. Every
	/// non-Player type, PvpEnemy included, goes into enemies.
	/// </summary>
	public HashSet<BattleUnitBase> players = new HashSet<BattleUnitBase>();
	public HashSet<BattleUnitBase> enemies = new HashSet<BattleUnitBase>();
	public HashSet<BattleUnitBase> all = new HashSet<BattleUnitBase>();
	/// <summary>
	/// DieUnit and EscapeUnit notify each brain here. StopEveryoneBut and HideEveryoneBut test each
	/// brain's parts against their ignore set.
	/// </summary>
	public HashSet<BattleUnitBrainBase> brains = new HashSet<BattleUnitBrainBase>();
	public BattleEndData endData = new BattleEndData();
	public HashSet<ShakeCameraEffect> enableShakeEffects = new HashSet<ShakeCameraEffect>();

	public event Action<BattleUnitBase> OnAddUnit;			//ユニットがバトルシーンに追加されたとき
	public event Action<BattleUnitBase> OnDieUnit;			//ユニットが死ぬ
	public event Action<BattleUnitBase> OnEscapeUnit;		//ユニットが消える
	
	public event Action OnFinishBossAppear;
	public event Action OnInitWave;
	public event Action OnStartWave;
	public event Action<bool> OnFinishWave;					//bool：bossの討伐か
	public event Action OnFinishWaveInterval;
	public event Action OnStartBossAppearUIEffect;
	public event Action OnWinBattle;
	public event Action OnLoseBattle;
	public event Action OnFinishBattleSpMode;				// 期間限定モードバトルの終了
	public event Action OnMoveAnotherWorld;
	public event Action OnComeBackAnoterWorld;
	public event Action OnChangeRewardItemCount;
	public event Action OnContinue;
	public event Action OnChangeComboCount;
	public event Action OnChangeTargetUnit;				//Pvp対象ユニット変更
	public event Action OnChangeBreakCount;				//アーマー崩し
	public event Action HideBreakCount;					//アーマー崩し
	public event Action<int> OnFriendPanelDisp;			//競争ギルドファイト,FriendPanel表示
	public event Action<int> OnUpdateNextFriendInfo;	//競争ギルドファイト,FriendPanel更新
	public event Action<int> OnUpdateNextRewardInfo;	//競争ギルドファイト,RewardInfo更新
	public event Action OnChangeComboCountEnemy;	//Pvp
	public event Action OnChangePartyHp;			//Pvp
	public event Action OnChangePartyHpEnemy;		//Pvp
	public event Action OnStopPvpBattle;				// Pvp

	/// <summary>
	/// Keeps only achievements not yet achieved, splitting them by type into combo, damage and boss
	/// lists and dropping other types. A null model or array leaves the current lists as they are.
	/// Each call with a non-null array replaces all three lists.
	/// </summary>
	public void SetBattleAchieveList(BattleDataModel battledata){
		if (battledata == null) {
			return;
		}

		var achileveList = battledata.battleAchievement;

		if (achileveList != null) {
			comboAchieveList = new List<BattleAchievementModel>();
			damageAchieveList = new List<BattleAchievementModel>();
			bossAchieveList = new List<BattleAchievementModel>();

			for (int i = 0; i < achileveList.Length; i++) {
				if (achileveList [i].achievementType == BattleAchievementModel.ACHIVEMENT_ID_COMBO && !achileveList [i].achieved) {
					comboAchieveList.Add(achileveList[i]);
				} else if (achileveList [i].achievementType == BattleAchievementModel.ACHIVEMENT_ID_DAMAGE && !achileveList [i].achieved) {
					damageAchieveList.Add(achileveList[i]);
				} else if (achileveList [i].achievementType == BattleAchievementModel.ACHIVEMENT_ID_BOSS && !achileveList [i].achieved) {
					bossAchieveList.Add(achileveList[i]);
				}
			}
		}
	}

	/// <summary>
	/// Fires only on exact equality: with a target of 50, counting 49, 50, 51 shoots once, but a
	/// jump from 49 to 51 shoots nothing. Entries are not flagged achieved, so reaching 50 again in
	/// a later combo shoots again.
	/// </summary>
	public void captureCombo(int comboCount){
		
		if (comboAchieveList != null && comboAchieveList.Count > 0) {
			foreach (var achieve in comboAchieveList) {

				if (comboCount == achieve.achievementTarget) {
					//撮影
					Singleton<CaptureManager>.Instance.Screenshot_Auto (achieve.battleAchievementMstId, achieve.shortMessage, achieve.ssMessage);
				}
			}
		}
	}

	/// <summary>
	/// Coroutine that waits 0.2 s once, then shoots every unachieved entry whose target is at or
	/// below damage, flagging each one and pausing 0.01 s between shots. With targets 1000 and
	/// 5000, a hit of 6000 shoots both, and a later hit of 2000 shoots none.
	/// </summary>
	public IEnumerator captureDamage(int damage){

		if (damageAchieveList != null && damageAchieveList.Count > 0 ) {
			yield return new WaitForSeconds(0.2f);
			foreach (var damagedata in damageAchieveList) {
				if (damage >= damagedata.achievementTarget && !damagedata.achieved) {
					//撮影
					Singleton<CaptureManager>.Instance.Screenshot_Auto (damagedata.battleAchievementMstId, damagedata.shortMessage, damagedata.ssMessage);
					damagedata.achieved = true;

					yield return new WaitForSeconds (0.01f);
				}
			}
		}
	}

	/// <summary>
	/// Matches the dead unit's master id against each boss target and waits 1 s before each
	/// matching shot. Entries are not flagged achieved.
	/// </summary>
	public IEnumerator captureBoss(int boss_id){

		if (bossAchieveList != null && bossAchieveList.Count > 0) {
			foreach (var bossdata in bossAchieveList) {
				if (boss_id == bossdata.achievementTarget) {
					//撮影
					yield return new WaitForSeconds (1f);
					Singleton<CaptureManager>.Instance.Screenshot_Auto (bossdata.battleAchievementMstId, bossdata.shortMessage, bossdata.ssMessage);
				}
			}
		}
	}

	/// <summary>
	/// Because the sets are HashSets, adding the same unit twice stores it once, but OnAddUnit is
	/// still raised on every call.
	/// </summary>
	public void AddUnit(BattleUnitBase unit) {
		if (unit.unitContext.parameter.type == UnitType.Player) {
			this.players.Add(unit);
		} else {
			this.enemies.Add(unit);
		}
		this.all.Add(unit);
		if (this.OnAddUnit != null) {
			this.OnAddUnit(unit);
		}
	}

	public void DieUnit(BattleUnitBase unit) {
		//オーバーキル用ゾンビユニットは削除する必要なし
		if (unit.unitContext.parameter.type == UnitType.Enemy && unit.unitContext.parameter.isOverkillMode) {
			return;
		}
		
		// err is true when the removal succeeded. A unit already missing from its side set returns
		// early, so brains and OnDieUnit hear about each unit at most once.
		var err = false;
		if (unit.unitContext.parameter.type == UnitType.Player) {
			err = this.players.Remove(unit);
		} else {
			err = this.enemies.Remove(unit);
			if (err) {			//敵が死亡した時のみ実績発動
				// The coroutine runs on the dying unit itself, so in Unity it continues only while
				// that unit's GameObject stays active.
				unit.StartCoroutine (captureBoss (unit.unitContext.initialParameter.masterId));
			}
		}

		if (!err) {
			return;
		}

		foreach (var b in this.brains) {
			b.OnRemoveOtherUnit(unit);
		}
		
		if (this.OnDieUnit != null) {
			this.OnDieUnit(unit);
		}
	}

	/// <summary>
	/// Works like DieUnit, but without the overkill exception and the boss capture. The unit stays
	/// in all until RemoveUnit.
	/// </summary>
	public void EscapeUnit(BattleUnitBase unit) {
		bool err;
		if (unit.unitContext.parameter.type == UnitType.Player) {
			err = this.players.Remove(unit);
		} else {
			err = this.enemies.Remove(unit);
		}

		if (!err) {
			return;
		}
		
		foreach (var b in this.brains) {
			b.OnRemoveOtherUnit(unit);
		}
		
		if (this.OnEscapeUnit != null) {
			this.OnEscapeUnit(unit);
		}
	}

	public void RemoveUnit(BattleUnitBase unit) {
		//this.DieUnit/EscapeUnit()は呼ばれている事が前提
		//このメソッドでは不要になったユニットをgcにまわす

		if (unit.unitContext.parameter.type == UnitType.Player) {
			this.players.Remove(unit);
		} else {
			this.enemies.Remove(unit);
		}

		// The side-set removal above does nothing when DieUnit or EscapeUnit has already run. The
		// result of removing from all is the guard that keeps this end check to one run per unit.
		var err = this.all.Remove(unit);
		if (!err) {
			return;
		}

		var type = unit.unitContext.parameter.type;

		// Any remaining unit of exactly the same type, even a dead one not yet removed, postpones
		// the end, so the wave ends only when the last such unit is removed.
		foreach (var u in this.all) {
			if (u.unitContext.parameter.type == type) {
				return;
			}
		}

		// For Normal, Daily, Pvp, Tower, Boss and Mass, losing the last Player raises
		// OnFinishWave(false), and losing the last unit of any other type raises
		// OnFinishWave(true). Joint and Competition raise OnFinishBattleSpMode only when the
		// players are gone. Any other battle type raises nothing.
		switch (this.battleType) {
		case BattleType.Normal:
		case BattleType.Daily:
		case BattleType.Pvp:
		case BattleType.Tower:
			if (type == UnitType.Player) {
				if (this.OnFinishWave != null) {
					this.OnFinishWave(false);
				}
			} else {
				if (this.OnFinishWave != null) {
					this.OnFinishWave(true);
				}
			}
			break;
		case BattleType.Boss:
			if (type == UnitType.Player) {
				if (this.OnFinishWave != null) {
					this.OnFinishWave(false);
				}
			} else {
				if (this.OnFinishWave != null) {
					this.OnFinishWave(true);
				}
			}
			break;
		case BattleType.Joint:
			if (type == UnitType.Player && this.OnFinishBattleSpMode != null) {
				this.OnFinishBattleSpMode();
			}
			break;
		case BattleType.Competition:
			if (type == UnitType.Player && this.OnFinishBattleSpMode != null) {
				this.OnFinishBattleSpMode();
			}
			break;
		case BattleType.Mass:
			if (type == UnitType.Player) {
				if (this.OnFinishWave != null) {
					this.OnFinishWave(false);
				}
			} else {
				if (this.OnFinishWave != null) {
					this.OnFinishWave(true);
				}
			}
			break;
		}
	}

	/// <summary>
	/// Every type other than Player maps to enemies, so Enemy and PvpEnemy share one set.
	/// </summary>
	public HashSet<BattleUnitBase> GetOursUnits(UnitType type) {
		return type == UnitType.Player ? this.players : this.enemies;
	}
	public HashSet<BattleUnitBase> GetOthersUnits(UnitType type) {
		return type == UnitType.Player ? this.enemies : this.players;
	}
	
	/// <summary>
	/// Sums current hp, or initial hp when total is set, over the live side set only, so departed
	/// units count for nothing. Two units at 120 and 80 give 200.
	/// </summary>
	public int GetPartyHp(UnitType type, bool total=false){
		var nums = this.GetOursUnits(type);
		int hp = 0;
		foreach(var u in nums){
			if (total) {
				hp += u.unitContext.initialParameter.hp;
			} else {
				hp += u.unitContext.parameter.hp;
			}
		}
		return hp;
	}

	/// <summary>
	/// Reads the party lists from the database's battle model: partyUnit for Player, and
	/// enemyPartyUnit for any other type. Unlike GetPartyHp, this includes units that have left, so
	/// total minus GetPartyHp is the damage taken, counting the full hp of dead units.
	/// </summary>
	public int GetPartyTotalHp(UnitType type){
		var battledata = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();
		PartyUnitDetailModel[] units;
		if(type == UnitType.Player){
			units = battledata.partyUnit;
		}else{
			units = battledata.enemyPartyUnit;
		}
		int hp = 0;
		foreach(var u in units){
			hp += u.hp;
		}
		return hp;
	}

	/// <summary>
	/// A brain keeps running if any of its parts is in ignoreUnits, so every part of a multi-part
	/// unit is exempt when one part is.
	/// </summary>
	public void StopEveryoneBut(HashSet<BattleUnitBase> ignoreUnits) {
		foreach (var b in this.brains) {
			if (ignoreUnits.Overlaps(b.parts)) {
				continue;
			}
			b.StopAnime();
		}
	}

	public void ResumeEveryone() {
		foreach (var b in this.brains) {
			b.ResumeAnime();
		}
	}

	/// <summary>
	/// Uses the same part-overlap rule as StopEveryoneBut, with Hide in place of StopAnime.
	/// </summary>
	public void HideEveryoneBut(HashSet<BattleUnitBase> ignoreUnits) {
		foreach (var b in this.brains) {
			if (ignoreUnits.Overlaps(b.parts)) {
				continue;
			}
			b.Hide();
		}
	}

	public void ShowEveryone() {
		foreach (var b in this.brains) {
			b.Show();
		}
	}
	
	/// <summary>
	/// The first pass takes units whose ultraSkillPower is below 1 and whose ultra skill is
	/// available. If none qualify, for example because every gauge is full, the second pass takes
	/// every unit with the skill available. The result can still be empty.
	/// </summary>
	public List<BattleUnit> GetPowerRecoveryCandidates(bool forPvpEnemy=false) {
		// forPvpEnemy=true時はPvpEnemyのParty,falseでPlayer含むParty
		var units = forPvpEnemy ? this.enemies : this.players;
		var candidates = new List<BattleUnit>();
		foreach (var u in units) {
			if (u.unitContext.parameter.ultraSkillPower >= 1) {
				continue;
			}
			if (!u.IsAvailableUltraSkill()) {
				continue;
			}
			candidates.Add(u as BattleUnit);
		}
		
		if (candidates.Count == 0) {
			foreach (var u in units) {
				if (!u.IsAvailableUltraSkill()) {
					continue;
				}
				candidates.Add(u as BattleUnit);
			}
		}

		return candidates;
	}
	
	/// <summary>
	/// The first pass takes units whose current hp differs from their initial hp. If every unit is
	/// at its initial hp, the whole side is returned, so the list is empty only when the side is.
	/// </summary>
	public List<BattleUnit> GetHpRecoveryCandidates(bool forPvpEnemy=false) {
		// forPvpEnemy=true時はPvpEnemyのParty,falseでPlayer含むParty
		var units = forPvpEnemy ? this.enemies : this.players;
		var candidates = new List<BattleUnit>();
		foreach (var u in units) {
			if (u.unitContext.parameter.hp == u.unitContext.initialParameter.hp) {
				continue;
			}
			candidates.Add(u as BattleUnit);
		}

		if (candidates.Count == 0) {
			foreach (var u in units) {
				candidates.Add(u as BattleUnit);
			}
		}

		return candidates;
	}

	/// <summary>
	/// Returns every unit in players, so the list is empty only when no player units remain.
	/// </summary>
	public List<BattleUnit> GetFeverTimeCandidates() {
		var candidates = new List<BattleUnit>();
		
		foreach (var u in this.players) {
			candidates.Add(u as BattleUnit);
		}
		
		if (candidates.Count == 0) {
			foreach (var u in this.players) {
				candidates.Add(u as BattleUnit);
			}
		}
		return candidates;
	}

	public void NoticeStartWave() {
		if (this.OnStartWave == null) {
			return;
		}
		this.OnStartWave();
	}

	/// <summary>
	/// The flag is set before the event, so handlers already see inAnotherWorld as true. The same
	/// holds for the false value in NoticeComeBackAnoterWorld.
	/// </summary>
	public void NoticeMoveAnotherWorld() {
		this.inAnotherWorld = true;
		if (this.OnMoveAnotherWorld == null) {
			return;
		}
		this.OnMoveAnotherWorld();
	}

	public void NoticeComeBackAnoterWorld() {
		this.inAnotherWorld = false;
		if (this.OnComeBackAnoterWorld == null) {
			return;
		}
		this.OnComeBackAnoterWorld();
	}

	public void NoticeChangeComboCount() {
		if (this.OnChangeComboCount == null) {
			return;
		}
		this.OnChangeComboCount();
	}
	
	public void NoticeChangeComboCountEnemy() {
		if (this.OnChangeComboCountEnemy == null) {
			return;
		}
		this.OnChangeComboCountEnemy();
	}

	public void NoticeChangeBreakCount() {
		if (this.OnChangeBreakCount == null) {
			return;
		}
		this.OnChangeBreakCount();
	}

	/// <summary>
	/// Returns before updating the light if the affected side's event has no subscriber. The light
	/// turns blue when the player has taken less damage while still alive, or when the enemy hp is
	/// 0, and red otherwise, ties included. Example: player damage 1000−700=300 against enemy
	/// damage 1200−600=600 gives blue.
	/// </summary>
	public void NoticeChangePartyHp(UnitType type){
		if (type == UnitType.Player) {
			if (this.OnChangePartyHp == null) {
				return;
			}
			this.OnChangePartyHp();
		} else {
			if (this.OnChangePartyHpEnemy == null) {
				return;
			}
			this.OnChangePartyHpEnemy();
		}

		int hp = this.GetPartyHp(UnitType.Player);
		int enemy_hp = this.GetPartyHp(UnitType.PvpEnemy);
		int total_hp = this.GetPartyTotalHp(UnitType.Player);
		int enemy_total_hp = this.GetPartyTotalHp(UnitType.PvpEnemy);
		int damage = total_hp - hp;
		int enemy_damage = enemy_total_hp - enemy_hp;

		if ((damage < enemy_damage && hp > 0) || enemy_hp == 0) {
			this.ui.battleLight.spriteName = "Battle_Light_Blue";
			this.ui.particleLight.startColor = Color.blue;
		} else {
			this.ui.battleLight.spriteName = "Battle_Light_Red";
			this.ui.particleLight.startColor = Color.red;
		}
	}

	public void NoticeChangeTargetUnit() {
		if (this.OnChangeTargetUnit == null) {
			return;
		}
		this.OnChangeTargetUnit();
	}

	/// <summary>
	/// This method and the other Notice methods without a null check raise their events directly,
	/// so at least one handler must be subscribed before they are called.
	/// </summary>
	public void NoticeInitWave() {
		this.OnInitWave();
	}

	public void NoticeWinBattle() {
		this.OnWinBattle();
	}

	public void NoticeLoseBattle() {
		this.OnLoseBattle();
	}

	public void NoticeFinishWaveInterval() {
		this.OnFinishWaveInterval();
	}
	
	public void NoticeStartBossAppearUIEffect() {
		this.OnStartBossAppearUIEffect();
	}
	
	public void NoticeFinishBossAppear() {
		this.OnFinishBossAppear();
	}

	/// <summary>
	/// The count changes even when nothing is subscribed. The default step is 1, and a negative
	/// argument lowers the count.
	/// </summary>
	public void IncrementRewardItemCount(int incremant=1) {
		this.rewardItemCount += incremant;
		
		if (this.OnChangeRewardItemCount == null) {
			return;
		}
		this.OnChangeRewardItemCount();
	}

	public void NoticeContinue() {
		this.OnContinue();
	}

	public void NoticeStopPvpBattle() {
		// Both controllers are disabled first, even when the rest of the stop is deferred by the
		// branch below.
		this.playerBattleController.enabled = false;
		this.enemyBattleController.enabled = false;

		// 戦闘再開により自動戦闘終了時に上記 NoticeStopPvpBattle() 呼出が二重に呼び出されてしまう為修正
		if (this.inAnotherWorld) {
			// While in another world, the method subscribes itself to the come-back event and
			// returns, so it runs again when NoticeComeBackAnoterWorld fires.
			this.OnComeBackAnoterWorld += NoticeStopPvpBattle;
			return;
		}

		// Every unit not already Inactive or Win is put into Normal mode. Then OnStopPvpBattle is
		// raised, and CheckUnitInactive is scheduled 3 s later.
		foreach (var u in this.all) {
			if (u.brain.mode == BattleUnitMode.Inactive || u.brain.mode == BattleUnitMode.Win) {
				continue;
			}
			u.brain.SwitchMode(BattleUnitMode.Normal);
		}

		if (this.OnStopPvpBattle != null) {
			this.OnStopPvpBattle();
		}

		Singleton<CoroutineUtility>.Instance.WaitAndExecute(3.0f, CheckUnitInactive);
	}
	
	// 未完了ユニットが未だ存在する場合終了待機を継続する為、処理フローを見直し処理尽くし待機する処理へ変更
	public void CheckUnitInactive() {
		// The first unit still not Inactive or Win is switched to Normal, a new check is scheduled
		// 1 s later, and the method returns. Polling therefore continues until every unit has
		// settled.
		foreach (var u in this.all) {
			if (u.brain.mode == BattleUnitMode.Inactive || u.brain.mode == BattleUnitMode.Win) {
				continue;
			}
			u.brain.SwitchMode(BattleUnitMode.Normal);
			Singleton<CoroutineUtility>.Instance.WaitAndExecute(1.0f, CheckUnitInactive);
			return;
		}

		// 抜けだたユニットがいたら終了
		int playerHp = GetPartyHp (UnitType.Player);
		int enemyHp = GetPartyHp (UnitType.PvpEnemy);
		// If either side's live hp is 0, OnFinishWave is left to the unit-removal path and nothing
		// is raised here.
		if (playerHp == 0 || enemyHp == 0) {
			return;
		}
		
		// トータルダメージで判定（死んだblow上げすぎ対応）
		int total_hp = this.GetPartyTotalHp(UnitType.Player);
		int enemy_total_hp = this.GetPartyTotalHp(UnitType.PvpEnemy);
		int damage = total_hp - playerHp;
		int enemy_damage = enemy_total_hp - enemyHp;
		// Example: player damage 1000−400=600 against enemy damage 1500−1000=500 gives
		// OnFinishWave(false). Equal damage also raises false.
		if (damage < enemy_damage) {
			if (this.OnFinishWave != null) {
				this.OnFinishWave(true);
			}
		} else {
			if (this.OnFinishWave != null) {
				this.OnFinishWave(false);
			}
		}
	}

	/// <summary>
	/// Delegates to endData, passing this context so the result can be built from battle state.
	/// </summary>
	public BattleResultModel GetResultModel() {
		return this.endData.GetResultModel(this);
	}

	public BattleResultShowModel GetResultShowModel() {
		return this.endData.getBattleResultShowModel();
	}

	public void ApplyServerSetting() {
		if (!this.useServerValues) {
			return;
		}
		// Requires startData to be set whenever useServerValues is true.
		var sdata = this.startData.setting;
		var ai = this.setting.AI;
		ai.damageCoefficientAlpha = sdata.damageCoefficientAlpha;
		ai.damageCoefficientBeta = sdata.damageCoefficientBeta;

		var di = this.setting.dropItem;
		di.powerItemDropProbability = sdata.powerItemDropProbability;
		di.powerItemDropComboFactor = sdata.powerItemDropComboFactor;
		di.powerItemRecoveryFactor = sdata.powerItemRecoveryFactor;
		di.powerItemDropMax = sdata.powerItemDropMax;
		di.powerItemRecoveryDecreaseFactor = sdata.powerItemRecoveryDecreaseFactor;
		di.allPowerItemDropProbability = sdata.allPowerItemDropProbability;
		di.feverTimeItemDropProbability = sdata.feverTimeItemDropProbability;

		var bsm = BattleSelectedModel.Get();
		// The hp item probability is copied only for Competition, and the check reads the selected
		// battle model's type rather than this.battleType.
		if (bsm.battleType == BattleType.Competition) {
			di.hpItemDropProbability = sdata.hpItemDropProbability;
		}
	}

	public void ResetRuntimeSetting() {	//サーバーの値がログデータのローカルリセットに用いられる
		// Overwrites any in-battle changes to runtimeSetting with the drop and combo values in
		// setting. feverTimeProbability takes its value from feverTimeItemDropProbability.
		var ds = this.setting.dropItem;
		var rs = this.runtimeSetting;
		rs.powerItemDropProbability = ds.powerItemDropProbability;
		rs.powerItemRecoveryFactor = ds.powerItemRecoveryFactor;
		rs.allPowerItemDropProbability = ds.allPowerItemDropProbability;
		rs.hpItemDropProbability = ds.hpItemDropProbability;
		rs.hpItemRecoveryFactor = ds.hpItemRecoveryFactor;
		rs.feverTimeProbability = ds.feverTimeItemDropProbability;

		var c = this.setting.combo;
		rs.comboLimitTimeOnGround = c.comboLimitTimeOnGround;
		rs.comboLimitTimeInAir = c.comboLimitTimeInAir;
	}

	/// <summary>
	/// Keeps the largest distance seen: 120 followed by 90 leaves 120.
	/// </summary>
	public void SaveCompetitionDistance(int distance) {
		if (distance > this.endData.competitionDistance) {
			this.endData.competitionDistance = distance;
		}
	}

	/// <summary>
	/// This method and the two below only forward the distance to subscribers, and do nothing when
	/// none are registered.
	/// </summary>
	public void DispFriendPanel(int distance){
		if (this.OnFriendPanelDisp != null) {
			this.OnFriendPanelDisp(distance);
		}
	}

	public void UpdateNextFriendInfo(int distance){
		if (this.OnUpdateNextFriendInfo != null) {
			this.OnUpdateNextFriendInfo(distance);
		}
	}

	public void UpdateNextRewradInfo(int distance){
		if (this.OnUpdateNextRewardInfo != null) {
			this.OnUpdateNextRewardInfo(distance);
		}
	}
}
