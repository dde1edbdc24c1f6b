/*
 * Holds position transforms for players, two friend groups and enemies.
 */
using UnityEngine;

public class SpModePosition : MonoBehaviour {

	public Transform[] playersPosition;
	public Transform[] friendPosition1;
	public Transform[] friendPosition2;
	public Transform[] enemiesPosition;
}
