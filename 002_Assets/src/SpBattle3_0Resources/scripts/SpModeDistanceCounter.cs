/*
 * Measures progress in distance mode from the player furthest ahead. The furthest x seen so far is
 * kept as a high-water mark that never falls, and it is then offset and scaled into a virtual
 * distance.
 */
using UnityEngine;

public class SpModeDistanceCounter : MonoBehaviour {
	
	BattleContext _battleContext;
	
	float loopStartVirtualDistance;

	float startDistance;

	float oldMaxRealDistance;
	
	public void Init(BattleContext battleContext) {
		_battleContext = battleContext;
		oldMaxRealDistance = float.MinValue;
	}

	public float GetVirtualDistance() {
		var realDis = GetMaxRealDistance();
		// With furthest x 20, startDistance 0 and conversion 2, this gives 40.
		var vDis = (realDis + startDistance) * _battleContext.setting.spMode.SpModeDisConversion;
		return vDis;
	}
	
	public float GetVirtualDistanceByLoop() {
		var vDis = GetVirtualDistance();
		return vDis - loopStartVirtualDistance;
	}
	
	public void StartEnemyLoop(bool firstLoop = false) {
		if(firstLoop)startDistance = 0;
		var vDis = GetVirtualDistance();
		// Loop distances are measured from this mark, which is held at 0 when the virtual distance
		// is negative.
		loopStartVirtualDistance = GetVirtualDistance() >= 0 ? vDis : 0;
	}

	public float GetMaxRealDistance() {
		var pos = GetMaxRealDistancePos();
		if (pos.x > oldMaxRealDistance)
			oldMaxRealDistance = pos.x;
		
		return oldMaxRealDistance;
	}
	
	public Vector3 GetMaxRealDistancePos() {
		var taskForce = _battleContext.GetOursUnits(UnitType.Player);
		// Starts at float.MinValue on every axis, which is the value returned when there are no
		// players.
		var maxDisPos = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach(var player in taskForce) {
			if(player.transform.position.x > maxDisPos.x) {
				maxDisPos = player.transform.position;
			}
		}
		return new Vector3(maxDisPos.x, maxDisPos.y, maxDisPos.z);
	}
}
