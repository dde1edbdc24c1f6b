/*
 * While controllTransfrom is set, the effect object drives its unit's world position and scale
 * from its own local transform. The position is kept inside the stage walls and above the ground
 * line. Init(unit) binds the unit and stage, a Start overload activates the object, and Update
 * runs each frame. Finish or PrepareApply deactivates it, and OnDisable then restores the unit's
 * rigidbody.
 */
using UnityEngine;

public class BattleUnitEffect : BattleBehaviour
{
    public float gravityScale = 1;

    public bool controllTransfrom = false;

    private BattleUnitBase _unit;
    private BattleStage _battleStage;
    private bool _preControllTransform;
    private Vector3 _basePosition;
    private Vector3 _baseScale;
    private bool _flip;

    public void Init(BattleUnitBase unit)
    {
        Init(unit.battleContext);
        _unit = unit;
    }

    protected override void OnInit()
    {
        _battleStage = context.stage;
    }

    public void Start()
    {
        gameObject.SetActive(true);
    }

    public void Start(bool flip)
    {
        gameObject.SetActive(true);
        _flip = flip;
    }

    public void Start(BattleUnitBase unit, bool flip = false)
    {
        // Boss parts are ignored: the object stays inactive and _unit is unchanged.
        if (unit.IsBossPart)
        {
            return;
        }
        _unit = unit;
        gameObject.SetActive(true);
        _flip = flip;
    }

    void Update()
    {
        if (controllTransfrom)
        {
            var unitTransform = _unit.transform;
            // Only on the first frame of control, the base is captured so the effect's current
            // local transform maps onto the unit's current transform. For example, unit scale 2
            // with effect scale 0.5 gives a base scale of 4.
            if (!_preControllTransform)
            {
                if (!_flip)
                {
                    _basePosition = unitTransform.position - transform.localPosition;
                }
                else
                {
                    // A flipped effect mirrors the sign of the local offset.
                    _basePosition = unitTransform.position + transform.localPosition;
                }
                var effectScale = transform.localScale;
                _baseScale = new Vector3(unitTransform.localScale.x/effectScale.x, unitTransform.localScale.y/effectScale.y, unitTransform.localScale.z/effectScale.z);
            }
            unitTransform.position = CalculatePosition();
            unitTransform.localScale = Vector3.Scale(_baseScale, transform.localScale);
        }

        // Gravity is zero while the transform is controlled; otherwise gravityScale applies.
        _unit.rigidbody2D.gravityScale = controllTransfrom ? 0 : gravityScale;

        _preControllTransform = controllTransfrom;
    }

    private Vector3 CalculatePosition()
    {
        // World position is the base plus the local offset scaled by _baseScale.
        var position = _basePosition + Vector3.Scale(_baseScale, transform.localPosition);

        // A clamped axis keeps the unit's current value, and the base is shifted by the overshoot
        // so later frames continue from there instead of jumping back.
        if (IsOutsideWall(position))
        {
            var delta = position.x - _unit.transform.position.x;
            position.x = _unit.transform.position.x;
            _basePosition.x -= delta;
        }

        if (IsUnderGroundLine(position))
        {
            var delta = position.y - _unit.transform.position.y;
            position.y = _unit.transform.position.y;
            _basePosition.y -= delta;
        }

        return position;
    }

    private bool IsOutsideWall(Vector3 position)
    {
        if (!_battleStage.enabledWall) return false;

        var box = _unit.boxCollider2D;
        // This is the collider centre's world x; its half-width is then tested against both side
        // walls.
        var xLeft = position.x + _unit.transform.lossyScale.x*box.center.x;

        if (xLeft - box.size.x/2 < _battleStage.leftSidePosition.x)
        {
            return true;
        }

        return _battleStage.rightSidePosition.x < xLeft + box.size.x/2;
    }

	private bool IsUnderGroundLine(Vector3 position)
    {
        var box = _unit.boxCollider2D;
        var yBottom = position.y + _unit.transform.lossyScale.y*box.center.y;

		return yBottom - box.size.y/2 < _battleStage.groundLineHeight;
    }

    public void Finish()
    {
        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        // Gravity goes back to 1, not gravityScale. The cleared flag makes the next controlled
        // frame recapture the base.
        _unit.rigidbody2D.gravityScale = 1;
        _unit.rigidbody2D.isKinematic = false;
        _preControllTransform = false;
    }

    public void PrepareApply()
    {
        gameObject.SetActive(false);
        // Object is inactive, but the component is enabled with control off, ready for the next
        // Start.
        enabled = true;

        controllTransfrom = false; // for safe
    }
}
