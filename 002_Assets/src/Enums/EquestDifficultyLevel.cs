/*
 * Quest difficulty levels with int values Normal 0, Hard 1, Hell 2.
 */
using UnityEngine;

public enum EquestDifficultyLevel : int{
	Normal = 0,
	Hard = 1,
	Hell = 2
}
