/*
 * Tracks the stage's left and right walls so battle code can read and move the side bounds, and
 * swaps panel visuals between normal and fever variants. OnInit picks the walls out by their
 * StageWall type and caches their positions. Each slide method moves wall transforms and then
 * refreshes that cache, which the side-position properties return.
 */
using UnityEngine;

public class BattleStageExtra : BattleStage {
    private GameObject leftWall;
    private GameObject rightWall;
    private Vector2 _leftSide;
    private Vector2 _rightSide;

    public override Vector2 leftSidePosition {
        get { return _leftSide; }
    }
    public override Vector2 rightSidePosition {
        get { return _rightSide; }
    }
    
    protected override void OnInit() {
        base.OnInit();

        // If more than one wall has the same type, the last one found is kept.
        foreach (var wall in walls) {
            StageWall stageWall = wall.GetComponent<StageWall>();
            switch (stageWall.type) {
                case StageWall.WallType.Left:
                    leftWall = wall;
                    break;
                case StageWall.WallType.Right:
                    rightWall = wall;
                    break;
            }
        }

        // Expects one wall of each type; the cache must be filled before the side properties are
        // read.
        updateWallPositionInfo();
    }

    public override void slideWalls(float x) {
        leftWall.transform.position = new Vector3(x, leftWall.transform.position.y, leftWall.transform.position.z);
        // Uses the cached positions from before this move, so the gap is kept. For example, with
        // left at 2 and right at 10, slideWalls(5) puts the right wall at 13.
        rightWall.transform.position = new Vector3(x + _rightSide.x - _leftSide.x, rightWall.transform.position.y, rightWall.transform.position.z);

        updateWallPositionInfo();
    }

    public override void slideWall(StageWall.WallType wallType, float x) {
        switch (wallType) {
            case StageWall.WallType.Left:
                leftWall.transform.position = new Vector3(x, leftWall.transform.position.y, leftWall.transform.position.z);
                break;
            case StageWall.WallType.Right:
                rightWall.transform.position = new Vector3(x, rightWall.transform.position.y, rightWall.transform.position.z);
                break;
        }

        updateWallPositionInfo();
    }

    private void updateWallPositionInfo() {
        // The cast drops z, keeping only x and y.
        _leftSide = (Vector2)leftWall.transform.position;
        _rightSide = (Vector2)rightWall.transform.position;
    }

    // 通常ステージ⇔Feverステージの切り替え
    public override void SwitchNormalFeverStage(bool switchFromNormalToFever)
    {
        foreach (StagePanel panel in panels)
        {
            foreach (StagePanel.PanelObject panelObj in panel.panelObjList)
            {
                // Entries without a component are skipped. Each variant that is present is set to
                // the opposite state of the other.
                if (panelObj.component == null)
                {
                    continue;
                }
                if (panelObj.component.normal != null)
                {
                    panelObj.component.normal.SetActive(!switchFromNormalToFever);
                }
                if (panelObj.component.fever != null)
                {
                    panelObj.component.fever.SetActive(switchFromNormalToFever);
                }
            }
        }
    }
}
