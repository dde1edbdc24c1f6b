/*
 * Runs the distance mode. Enemy groups become spawn candidates as the party's virtual distance
 * passes set marks, and a timer spawns one candidate at a time ahead of the lead player, with
 * stats grown by position and then capped. Each FixedUpdate slides the walls, tries a spawn, and
 * then moves due forced and normal groups into standby, so a group made ready in one step can
 * spawn in the next step at the earliest. Player modes switch between sprint and normal as enemies
 * come and go.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpModeBattleManager : MonoBehaviour {
	
	BattleContext _battleContext;
	
	BattleObjectLoader _battleObjLoader;
	
	SpModeDistanceCounter _battleDisCounter;
	
	/// <summary>
	/// Pending normal groups, each keyed by the virtual distance at which it joins the candidate
	/// pool.
	/// </summary>
	Queue<KeyValuePair<int, List<BattleUnitData_SpEnemy>>> _appearEnemyListTmp;
	
	/// <summary>
	/// Pending forced groups keyed by distance; the last one is queued again at a fixed interval,
	/// so it repeats.
	/// </summary>
	Queue<KeyValuePair<int, List<BattleUnitData_SpEnemy>>> _forceAppearEnemyListTmp;
	
	List<BattleUnitData_SpEnemy> _standbyEnemyList;
	
	List<BattleUnitData_SpEnemy> _standbyForceEnemyList;
	
	int _nextAppearGroupDistance = -1;
	
	int _nextForceAppearDistance = -1;
	
	/// <summary>
	/// Held true during a spawn attempt; the standby updates wait while it is set.
	/// </summary>
	bool _encounting;

    private int _slideWallDistanceInterval = 10;

    public bool allowEnemyAppear = true;

    private float timer;

	private float _befDis;
	
	public void Init(
		BattleContext battleContext, 
		BattleObjectLoader battleObjLoader, 
		SpModeDistanceCounter battleDisCounter,
	    BattleUnitData_SpEnemy[] enemyLoop
	) {
		_battleContext = battleContext;
		_battleObjLoader = battleObjLoader;
		_battleDisCounter = battleDisCounter;
		battleDisCounter.StartEnemyLoop(true);
		
		_appearEnemyListTmp = new Queue<KeyValuePair<int, List<BattleUnitData_SpEnemy>>>();
		_forceAppearEnemyListTmp = new Queue<KeyValuePair<int, List<BattleUnitData_SpEnemy>>>();
		_standbyEnemyList = new List<BattleUnitData_SpEnemy>();
		_standbyForceEnemyList = new List<BattleUnitData_SpEnemy>();
		
		foreach(var pair in _battleContext.startData.appearEnemyList) {
			if(_nextAppearGroupDistance < 0) {
				_nextAppearGroupDistance = pair.Key;
			}
			_appearEnemyListTmp.Enqueue(pair);
		}
		
		foreach(var pair in _battleContext.startData.forceAppearEnemyList) {
			if(_nextForceAppearDistance < 0) {
				_nextForceAppearDistance = pair.Key;
			}
			_forceAppearEnemyListTmp.Enqueue(pair);
		}
    }
	
	void Update() {
		updateUI();
	}
	
	void FixedUpdate() {
		updateWalls();
		
		enemySpawner();
		
		updateForceAppearEnemyStandby();
		
		updateAppearEnemyStandby();
	}
	
	void updateUI() {
		float vDis = _battleDisCounter.GetVirtualDistance();
		_battleContext.ui.SetSpModeCount((int)vDis);
		
		_battleContext.SaveCompetitionDistance((int)vDis);
		_battleContext.DispFriendPanel((int)vDis);
		_battleContext.UpdateNextFriendInfo((int)vDis);
		_battleContext.UpdateNextRewradInfo((int)vDis);
	}
	
	void updateWalls() {
		float maxDis = _battleDisCounter.GetMaxRealDistancePos().x;

		Vector2 left = _battleContext.stage.leftSidePosition;
		Vector2 right = _battleContext.stage.rightSidePosition;
		
		// The left wall moves forward by how far the lead player has gone since the last slide:
		// left 0, lead 5 and last 2 gives 3. _befDis moves only when the wall does, so skipped
		// progress adds up.
		float nextWallPos = left.x + (maxDis - _befDis);
		// There is no slide if the wall would not move forward, or if it would come within half of
		// (interval + enemy limit) of the right wall.
		if(nextWallPos <= left.x || nextWallPos > right.x - (_slideWallDistanceInterval + _battleContext.startData.setting.enemyAppearLimitCount) / 2)return;
		
		_battleContext.stage.slideWall(StageWall.WallType.Left, nextWallPos);
		
		_befDis = maxDis;
	}
	
	void updateForceAppearEnemyStandby() {
		if(_forceAppearEnemyListTmp.Count > 0 && _standbyForceEnemyList.Count == 0 && _nextForceAppearDistance <= distance && !_encounting) {
			var pair = _forceAppearEnemyListTmp.Dequeue();
			
			// More groups follow, so the next group's distance is taken and this group's list is
			// handed over directly.
			if(_forceAppearEnemyListTmp.Count > 0) {
				var next = _forceAppearEnemyListTmp.Peek();
				_nextForceAppearDistance = next.Key;
				_standbyForceEnemyList = pair.Value;
			} else {
				// This was the last group, so a copy is queued again forceAppearEnemyInterval
				// further on: key 500 with interval 300 fires again at 800, then 1100, and so on.
				var clone = new List<BattleUnitData_SpEnemy>(pair.Value);
				var newPair = new KeyValuePair<int, List<BattleUnitData_SpEnemy>>(
					pair.Key + _battleContext.startData.setting.forceAppearEnemyInterval,
					clone
				);
				
				_nextForceAppearDistance = newPair.Key;
				_standbyForceEnemyList = new List<BattleUnitData_SpEnemy>(newPair.Value);
				_forceAppearEnemyListTmp.Enqueue(newPair);
			}
			
		}
	}
	
	void updateAppearEnemyStandby() {
		if(_appearEnemyListTmp.Count > 0 && _nextAppearGroupDistance <= distance && !_encounting) {
			var pair = _appearEnemyListTmp.Dequeue();
			
			// The whole group joins the pool; spawned units are not removed, so they stay
			// candidates for later picks.
			foreach(var unit in pair.Value) {
				_standbyEnemyList.Add(unit);
			}

			if(_appearEnemyListTmp.Count > 0) {
				var next = _appearEnemyListTmp.Peek();
				_nextAppearGroupDistance = next.Key;
			}
		}
		
	}
	
	void enemySpawner() 
	{
	    if(!allowEnemyAppear || _battleContext.players.Count == 0) return;

		Vector3 pos = _battleDisCounter.GetMaxRealDistancePos();
		Vector2 rightSide = _battleContext.stage.rightSidePosition;
		// With no enemies the party goes to sprint mode; units using a skill get it as their next
		// mode rather than an immediate switch.
		if(!(_battleContext.enemies.Count > 0)) {
			//エネミーがいなかったら全キャラを通常モードに
			foreach(BattleUnit unit in _battleContext.players) {
				if(unit.brain.mode == BattleUnitMode.Skill) {
					unit.brain.ReserveNextMode(BattleUnitMode.SpModeNormal);
				} else {
					unit.brain.SwitchMode(BattleUnitMode.SpModeNormal);
				}
			}
		} else {
			//エネミーがいたらスプリントモードは解除
			foreach(BattleUnit unit in _battleContext.players) {
				if(unit.brain.mode == BattleUnitMode.SpModeNormal) {
					unit.brain.SwitchMode(BattleUnitMode.Normal);
				}
			}
		}

	    // Mode switching above still runs in another world; only spawning is held back.
	    if (_battleContext.inAnotherWorld == true)
            return;

		//現在存在する敵が画面内で出現できる数をオーバーしていたら敵をスポーンしない
		if(_battleContext.enemies.Count >= _battleContext.startData.setting.enemyAppearLimitCount) {
			timer = 0;
			return;
		}

		timer += Time.deltaTime;
		// The wait is the normal interval, the short one when no enemy is left, or none while a
		// forced group is waiting.
		float appearIntercal = _battleContext.startData.setting.appearEnemyWaitInterval;
		if(_battleContext.enemies.Count == 0) {
			appearIntercal = _battleContext.startData.setting.appearEnemyWaitShortInterval;
		}
		if(_standbyForceEnemyList.Count > 0) {
			appearIntercal = 0;
		}

		if(timer < appearIntercal)return;

		var log = "--------->>> ";
		_encounting = true;

		List<BattleUnitData_SpEnemy> sers = new List<BattleUnitData_SpEnemy>();
		if(_standbyForceEnemyList.Count > 0) {
			log += "ForceEnemyAppeared. ";
			sers = _standbyForceEnemyList;
		} else {
			log += "EnemyAppeard. ";
			sers = _standbyEnemyList;
		}
		
		if(sers == null || sers.Count <= 0) {
			_encounting = false;
			return;
		}
		
		var rnd = new System.Random();
		var selectIndex =  rnd.Next(sers.Count);
		log += ("selectIndex: " + selectIndex);
		Debug.Log(log);
		
		Vector3 speos = new Vector3(pos.x, 0, 0);
		speos.x += _battleContext.setting.spMode.SpModeSpawnDis;
		
		// Each stat is initValue × factor^(int x of the lead player), then truncated and capped:
		// hp 100 with factor 1.01 at x 50 gives about 164.
		var hp = (int)(sers[selectIndex].parameter.hpInitValue * calcGrowFactor(_battleContext.startData.setting.hpGrowFactor, (int)pos.x));
		var attack = (int)(sers[selectIndex].parameter.attackInitValue * calcGrowFactor(_battleContext.startData.setting.attackGrowFactor, (int)pos.x));
		var defence = (int)(sers[selectIndex].parameter.defenseInitValue * calcGrowFactor(_battleContext.startData.setting.defenseGrowFactor, (int)pos.x));
		
		if(hp > _battleContext.startData.setting.enemyUpperHp) hp = _battleContext.startData.setting.enemyUpperHp;
		if(attack > _battleContext.startData.setting.enemyUpperAttack) attack = _battleContext.startData.setting.enemyUpperAttack;
		if(defence > _battleContext.startData.setting.enemyUpperDefense) defence = _battleContext.startData.setting.enemyUpperDefense;
		
		// The results are written into the shared candidate data and replace the values from any
		// earlier pick.
		sers[selectIndex].parameter.hp = hp;
		sers[selectIndex].parameter.attack = attack;
		sers[selectIndex].parameter.defence = defence;
		
		_battleObjLoader.LoadSpModeEnemy(sers[selectIndex], speos);

		// Only one unit of a forced group is spawned; the rest of that group is dropped.
		if (_standbyForceEnemyList.Count > 0)
			_standbyForceEnemyList.Clear();

		//横スライドの判定
		if(rightSide.x - pos.x < _slideWallDistanceInterval * _battleContext.startData.setting.enemyAppearLimitCount) {
			var nextWallPos = rightSide.x + _slideWallDistanceInterval;
			_battleContext.stage.slideWall(StageWall.WallType.Right, nextWallPos);
		}

		foreach(BattleUnit unit in _battleContext.players) {
			if(unit.brain.mode == BattleUnitMode.Skill) {
				unit.brain.ReserveNextMode(BattleUnitMode.Normal);
			} else {
				unit.brain.SwitchMode(BattleUnitMode.Normal);
			}
		}

		timer = 0;
		_encounting = false;
	}
	
	/// <summary>
	/// Returns a^n; with a above 1, a negative n shrinks the stat instead of growing it.
	/// </summary>
	double calcGrowFactor(float a, int n) {
		return System.Math.Pow(a, n);
	}
	
	public float distance {
		get {
			return _battleDisCounter.GetVirtualDistance();
		}
	}
	
	/// <summary>
	/// Sets a mode on every unit except ignoreUnit, and only reserves it for units in Skill mode.
	/// </summary>
	public void ChangeModeAllUnit(BattleUnitMode mode, BattleUnitBase ignoreUnit = null) {
		foreach(var unit in _battleContext.all) {
			if (unit == ignoreUnit) continue;
			if(unit.brain.mode == BattleUnitMode.Skill) {
				unit.brain.ReserveNextMode(mode);
			} else {
				unit.brain.SwitchMode(mode);
			}
		}
	}
}
