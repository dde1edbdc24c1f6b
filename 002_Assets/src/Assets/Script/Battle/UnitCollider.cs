/*
 * At Start, hands its unit to every UnitRange below it, inactive ones included. PrepareApply
 * activates this object, then resets each range.
 */
using UnityEngine;

public class UnitCollider : MonoBehaviour {

	private BattleUnitBase _unit;

	public BattleUnitBase unit {
		set { _unit = value; }
	}

	void Start () {

		foreach (UnitRange range in GetComponentsInChildren<UnitRange>(true)) {
			range.unit = _unit;
		}
	}

	public void PrepareApply() {
		gameObject.SetActive(true);

		foreach (UnitRange range in GetComponentsInChildren<UnitRange>(true)) {
			range.PrepareApply();
		}
	}
}
