/*
 * Gives every UnitRange under each of the three part colliders, inactive ones included, the
 * matching boss part as its unit; boss must be set before Start runs.
 */
using UnityEngine;

public class BossCollider : MonoBehaviour {

	public GameObject leftPartCollider;
	public GameObject bodyPartCollider;
	public GameObject rightPartCollider;

	private BattleBoss _boss;

	public BattleBoss boss {
		set { _boss = value; }
	}

	void Start () {

		foreach (UnitRange range in leftPartCollider.GetComponentsInChildren<UnitRange>(true)) {
			range.unit = _boss.leftPart;
		}

		foreach (UnitRange range in bodyPartCollider.GetComponentsInChildren<UnitRange>(true)) {
			range.unit = _boss.bodyPart;
		}

		foreach (UnitRange range in rightPartCollider.GetComponentsInChildren<UnitRange>(true)) {
			range.unit = _boss.rightPart;
		}
	}
}
