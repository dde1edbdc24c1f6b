/*
 * Tallies defeated enemies into the battle's end data by listening to the context's unit-death
 * event, so Init must run before any deaths that are to be counted.
 */
using UnityEngine;

public class BattleResultRegister : MonoBehaviour {
	BattleContext _battleContext;
	public BattleResultRegister() {
	}
	
	public void Init(BattleContext context) {
		_battleContext = context;
		_battleContext.OnDieUnit += OnDieUnit;
	}
	
	void OnDieUnit(BattleUnitBase unit) {
		//味方は撃破数に含めない
		if(unit.unitContext.parameter.type == UnitType.Player ||
			unit.unitContext.parameter.type == UnitType.PvpEnemy)return;

		// Competition battles also keep a plain total of crushed enemies.
		if(_battleContext.battleType == BattleType.Competition) {
			_battleContext.endData.crushEnemyCnt += 1;
		}

		//撃破した敵の数
		if(!_battleContext.endData.battleEnemySubjugation.ContainsKey(unit.unitContext.initialParameter.masterId)) {
			_battleContext.endData.battleEnemySubjugation[unit.unitContext.initialParameter.masterId] = 0;
		}
		_battleContext.endData.battleEnemySubjugation[unit.unitContext.initialParameter.masterId]++;

		if(!unit.unitContext.initialParameter.isOption) return;

		//撃破したオプションエネミーの情報
		OptionalEmenyStatus optionalEmenyStatus = OptionalEmenyStatus.CreateInstance<OptionalEmenyStatus>();
		optionalEmenyStatus.enemyMstId = unit.unitContext.initialParameter.masterId;
		optionalEmenyStatus.exp = unit.unitContext.initialParameter.exp;
		_battleContext.endData.defeatOptionalEnemys.Add(optionalEmenyStatus);
	}
}
