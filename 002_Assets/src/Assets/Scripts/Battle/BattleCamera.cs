/*
 * Each LateUpdate picks a target x and a visible width: the free-move point, a close-up between
 * the target unit and its sub-target, or the span of all active units plus margins. The stored
 * position and zoom ease toward that target at followRate per second, or jump to it when moveNow
 * is set, and fixedCamera freezes both. Shake is added only to the transform, so it never builds
 * up, and nothing happens until Init has run.
 */
using UnityEngine;

/// <summary>
/// バトルのメインカメラ。ユニット全体が入るように横に追従してズームし、
/// 必殺技のクローズアップ、演出の自由移動と強制回転、画面揺れ、固定を受け付ける。
/// ズームは見える横幅(ワールド座標)で表す
/// </summary>
public class BattleCamera : MonoBehaviour
{
	public Animation stageFilterAnimation;
	public float zoomMin = 20f;
	public float zoomMax = 40f;
	public float margin = 4f;			// ユニットの外側に空ける幅
	public float followRate = 4f;		// 1秒あたりの追従率
	public float shakeWidth = 0.3f;

	[HideInInspector] public bool moveNow;			// 次のフレームで目標位置へ即座に移る
	[HideInInspector] public bool fixedCamera;
	[HideInInspector] public bool shakeEffect;
	[HideInInspector] public bool closeUp;
	[HideInInspector] public float closeUpZoom = 20f;
	[HideInInspector] public float closeUpCenterRate = 0.5f;
	[HideInInspector] public bool forcedRotation;
	[HideInInspector] public Vector3 forcedEulerAngles;
	[HideInInspector] public bool enableFreeMove;
	[HideInInspector] public Vector3 freeMovePosition;

	private BattleContext _context;
	private Camera _camera;
	private BattleUnitBase _targetUnit;
	private BattleUnitBase _subTargetUnit;
	private Quaternion _defaultRotation;
	private Vector3 _position;
	private float _defaultPositionY;
	private float _zoom;

	public void Init(BattleContext context)
	{
		_context = context;
		_camera = GetComponent<Camera>();
		_defaultRotation = transform.rotation;
		_position = transform.position;
		_defaultPositionY = _position.y;
		_zoom = zoomMax;
		moveNow = true;
		// ボス出現の演出中は動かさない
		context.OnStartBossAppearUIEffect += () => fixedCamera = true;
		context.OnStartWave += () => fixedCamera = false;
	}

	/// <summary>最も引いた時に point の位置で見える横幅</summary>
	public float GetMaxZoomViewWidth(Vector3 point)
	{
		// The point is not used; every depth gives zoomMax.
		return zoomMax;
	}

	public void SetTargetUnit(BattleUnitBase unit, BattleUnitBase target = null)
	{
		_targetUnit = unit;
		_subTargetUnit = target;
	}

	public void UnsetTargetUnit(BattleUnitBase unit)
	{
		// A call from a unit that is no longer the target leaves the current target in place.
		if (_targetUnit != unit)
		{
			return;
		}
		_targetUnit = null;
		_subTargetUnit = null;
	}

	void LateUpdate()
	{
		if (_context == null)
		{
			return;
		}

		transform.rotation = forcedRotation ? Quaternion.Euler(forcedEulerAngles) : _defaultRotation;
		if (!fixedCamera)
		{
			Vector3 target = _position;
			target.y = _defaultPositionY;
			float targetZoom = _zoom;
			if (enableFreeMove)
			{
				target.x = freeMovePosition.x;
				target.y = freeMovePosition.y;
				targetZoom = closeUpZoom;
			}
			else if (closeUp && _targetUnit != null)
			{
				BattleUnitBase other = _subTargetUnit != null ? _subTargetUnit : _targetUnit;
				// A rate of 0.5 centers between the two units; with no sub-target, both ends are
				// the target unit.
				target.x = Mathf.Lerp(_targetUnit.transform.position.x, other.transform.position.x, closeUpCenterRate);
				targetZoom = closeUpZoom;
			}
			else if (!FitUnits(ref target.x, ref targetZoom))
			{
				target.x = _position.x;
			}

			// At followRate 4 and 60 fps the rate is about 0.067, so each frame closes about 6.7%
			// of the remaining gap.
			float rate = moveNow ? 1f : Mathf.Clamp01(followRate * Time.deltaTime);
			_position = _position + (target - _position) * rate;
			_zoom = Mathf.Lerp(_zoom, targetZoom, rate);
			moveNow = false;
		}

		Vector3 position = _position;
		if (shakeEffect)
		{
			position.x += Random.Range(-shakeWidth, shakeWidth);
			position.y += Random.Range(-shakeWidth, shakeWidth);
		}
		transform.position = position;
		if (_camera != null)
		{
			// The visible width becomes half the view height: a width of 40 on a 1920 by 1080
			// screen gives 40 * 1080 / 3840 = 11.25.
			_camera.orthographicSize = _zoom * Screen.height / (2f * Mathf.Max(1, Screen.width));
		}
	}

	/// <summary>表示中のユニット全員が入る中心とズーム</summary>
	private bool FitUnits(ref float centerX, ref float fitZoom)
	{
		float min = float.MaxValue;
		float max = float.MinValue;
		foreach (BattleUnitBase unit in _context.all)
		{
			if (unit == null || !unit.gameObject.activeInHierarchy)
			{
				continue;
			}
			float x = unit.transform.position.x;
			min = Mathf.Min(min, x);
			max = Mathf.Max(max, x);
		}
		// The range stays inverted only when no active unit was counted.
		if (min > max)
		{
			return false;
		}
		centerX = (min + max) / 2f;
		// Units at x 2 and 30 with margin 4 give center 16 and width 36, which is within 20 to 40.
		fitZoom = Mathf.Clamp(max - min + margin * 2f, zoomMin, zoomMax);
		return true;
	}
}
