/*
 * Accepts one hit, from the assigned target only. The first match clears target, raises OnHit and
 * returns true, and every later call returns false.
 */
using UnityEngine;

public class RecoveryItemRangeTrigger : MonoBehaviour {

	public enum RecoveryItemType {
		Fever,
		Power,
		Hp,
	}

	[HideInInspector]
	public RecoveryItemType itemType;

	[HideInInspector]
	public BattleUnitBase target;

	[HideInInspector]
	public float point;

	public event System.Action OnHit;

	public bool IsValid(BattleUnitBase hitUnit) {
		if (target == null) return false;
		bool ret = (target == hitUnit);
		if (ret) {
			target = null;
			if (OnHit != null) {
				OnHit();
			}
		}
		return ret;
	}
}
