/*
 * Tags a wall as left or right for BattleStageExtra.OnInit.
 */
using UnityEngine;

public class StageWall : MonoBehaviour {
    public enum WallType {
        Left,
        Right,
    }

    public WallType type;
}
