/*
 * Enemy categories with int values 0 to 3, Normal first.
 */
using UnityEngine;

public enum EnemyType : int{
    Normal = 0,
    Boss = 1,
    GaintBoss = 2,
    EventBoss = 3
}
