/*
 * Holds two public GameObject references, normal and fever, and has no behaviour of its own.
 */
using UnityEngine;

public class BattleStageComponent : MonoBehaviour {
	public GameObject normal;
	public GameObject fever;
}
