/*
 * Keeps a side-scrolling battle stage's scenery and bounds in step with the camera. Each
 * StagePanel tiles copies of one background object in a linked list, adding copies where the
 * camera view's edge passes a panel edge and removing them behind it, every frame. The stage also
 * fades the background in and out through the camera's filter animation, running the queued finish
 * handler once the animation stops. It sets up walls and side limits for non-loop stages, and
 * swaps the active field-effect component. Context events clear the tiles and the field on a new
 * wave or a continue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Amoeba;

public class BattleStage : BattleBehaviour
{
	[Serializable]
	public class StagePanel
	{
		/// <summary>
		/// One tile in a panel's strip. It keeps its position and mirror sign while its GameObject
		/// is destroyed, so the same tile can be re-created at the same place later.
		/// </summary>
		public class PanelObject
		{
			public StagePanel panel;
			public BattleStageComponent component;

			public GameObject obj;
			public float center;
			public float offset;
			public float direction = 1.0f;

			public PanelObject(StagePanel panel, GameObject obj, float offset)
			{
				this.panel = panel;
				this.obj = obj;
				center = obj.transform.position.x;
				this.offset = offset;
				component = obj.GetComponent<BattleStageComponent>();
			}

			public PanelObject(StagePanel panel, float offset)
			{
				this.panel = panel;
				this.offset = offset;
			}

			/// <summary>
			/// The new tile overlaps its right neighbour by that neighbour's offset. For example,
			/// width 10, right.center 0 and right.offset 1 give center -9.
			/// </summary>
			public void CalcCenterLeftOf(PanelObject right)
			{
				center = right.center - panel.width + right.offset;
			}

			/// <summary>
			/// The new tile overlaps its left neighbour by its own offset. For example, left.center
			/// 0, width 10 and offset 2 give center 8.
			/// </summary>
			public void CalcCenterRightOf(PanelObject left)
			{
				center = left.center + panel.width - offset;
			}

			/// <summary>
			/// Flips the sign relative to the neighbour, so signs alternate 1, -1, 1 along the
			/// strip. CreateObject applies this as a mirrored X scale.
			/// </summary>
			public void ReverseDirection(PanelObject neighbor)
			{
				direction = neighbor.direction * -1;
			}

			/// <summary>
			/// A tile that already has an object is left as is. Otherwise a new child is made under
			/// the original's parent at this tile's center, using the original's height, depth,
			/// rotation and scale, with the X scale multiplied by direction.
			/// </summary>
			public void CreateObject()
			{
				if(obj != null)
				{
					return;
				}

				GameObject originalObj = panel.obj;

				GameObject parentObj = originalObj.transform.parent.gameObject;
				GameObject newObj = GameObjectUtility.AddChild(parentObj, originalObj);

				Transform newTrans = newObj.transform;
				Transform origTrans = originalObj.transform;

				Vector3 pos = origTrans.position;
				pos.x = center;
				newTrans.position = pos;

				newTrans.rotation = origTrans.rotation;

				Vector3 scale = origTrans.localScale;
				scale.x *= direction;
				newTrans.localScale = scale;

				obj = newObj;
				component = obj.GetComponent<BattleStageComponent>();
			}

			public void DestoryObject()
			{
				// 生成されてない場合は何もしない
				if(obj == null)
				{
					return;
				}

				// オリジナルの場合は消さない
				if(obj == panel.obj)
				{
					return;
				}

				GameObject.Destroy(obj);
				obj = null;
				component = null;
			}

			/// <summary>
			/// Edges are center ± width/2. For example, center 5 and width 10 give left 0 and right
			/// 10.
			/// </summary>
			public float left { get { return center - panel.width/2; } }
			public float right { get { return center + panel.width/2; } }
		};

		public GameObject obj;

		public GameObject normal;
		public GameObject fever;

		public float width;
		public bool reverse;
		public float offsetMin;
		public float offsetMax;

		/// <summary>
		/// Tiles ordered left to right. Nodes are only removed by Clear, so hidden tiles stay in
		/// the list and can be re-shown.
		/// </summary>
		private LinkedList<PanelObject> _objects = new LinkedList<PanelObject>();
		public LinkedList<PanelObject> panelObjList { get { return _objects; } }

		private Transform _cameraTransform;
		private float _cameraViewWidth;
		private int _cachedOffsetCount;

		/// <summary>
		/// Outermost shown tiles. Every node between these two has a live object.
		/// </summary>
		private LinkedListNode<PanelObject> _leftPanel;
		private LinkedListNode<PanelObject> _rightPanel;

		/// <summary>
		/// The view width is measured at maximum zoom at a point shifted in depth by
		/// cameraDistanceCorrect. The component is added to obj before Init() builds the first
		/// tile, so that tile's GetComponent finds it.
		/// </summary>
		public void Init(BattleCamera camera, int cachedOffsetCount, float cameraDistanceCorrect)
		{
			_cameraTransform = camera.transform;

			Vector3 pointUnderCamera = obj.transform.position;
			pointUnderCamera.z += cameraDistanceCorrect;
			_cameraViewWidth = camera.GetMaxZoomViewWidth(pointUnderCamera);
			_cachedOffsetCount = cachedOffsetCount;

			// 通常とフィーバーの装飾を生成できるようにする
			BattleStageComponent backgroundComponent = obj.AddComponent<BattleStageComponent>();
			backgroundComponent.normal = normal;
			backgroundComponent.fever = fever;

			Init();
		}

		/// <summary>
		/// The original object seeds the list as the only shown tile, at its current X and with a
		/// fresh random overlap.
		/// </summary>
		private void Init()
		{
			var node = _objects.AddFirst(new PanelObject(this, obj, UnityEngine.Random.Range(offsetMin, offsetMax)));
			_leftPanel = node;
			_rightPanel = node;
		}

		/// <summary>
		/// Edges of the visible band. For example, camera x 0 and view width 20 give -10 and 10.
		/// Uncovered space is filled in a loop within one frame, but at most one tile per side is
		/// hidden per call. A tile is hidden only once its inner neighbour has also left the view,
		/// so one spare tile is kept beyond each edge.
		/// </summary>
		public void Update()
		{
			float leftSideCache = _cameraTransform.position.x - _cameraViewWidth / 2.0f;
			// 左側に
			if (_leftPanel.Value.left > leftSideCache)
			{
				while (_leftPanel.Value.left > leftSideCache)
				{
					ShowLeft();
				}
			}
			else if (_leftPanel.Next != null && _leftPanel.Next.Value.right < leftSideCache)
			{
				HideLeft();
			}
			
			float rightSideCache = _cameraTransform.position.x + _cameraViewWidth / 2.0f;
			// 右側に
			if (_rightPanel.Value.right < rightSideCache)
			{
				while (_rightPanel.Value.right < rightSideCache)
				{
					ShowRight();
				}
			}
			else if (_rightPanel.Previous != null && _rightPanel.Previous.Value.left > rightSideCache)
			{
				HideRight();
			}
		}

		/// <summary>
		/// An existing hidden node to the left is reused, keeping its center and direction. A new
		/// node is made only at the end of the list.
		/// </summary>
		private void ShowLeft()
		{
			if (_leftPanel.Previous == null)
			{
				PanelObject panelObject = new PanelObject(this, UnityEngine.Random.Range(offsetMin, offsetMax));
				
				panelObject.CalcCenterLeftOf(_leftPanel.Value);
				if (reverse)
				{
					panelObject.ReverseDirection(_leftPanel.Value);
				}
				_leftPanel = _objects.AddBefore(_leftPanel, panelObject);
			}
			else
			{
				_leftPanel = _leftPanel.Previous;
			}
			_leftPanel.Value.CreateObject();
		}
		
		private void ShowRight()
		{
			if (_rightPanel.Next == null)
			{
				PanelObject panelObject = new PanelObject(this, UnityEngine.Random.Range(offsetMin, offsetMax));
				
				panelObject.CalcCenterRightOf(_rightPanel.Value);
				if (reverse)
				{
					panelObject.ReverseDirection (_rightPanel.Value);
				}
				_rightPanel = _objects.AddAfter(_rightPanel, panelObject);
			}
			else
			{
				_rightPanel = _rightPanel.Next;
			}
			_rightPanel.Value.CreateObject();
		}

		/// <summary>
		/// Only the object is destroyed; the node stays for a later ShowLeft.
		/// </summary>
		private void HideLeft()
		{
			_leftPanel.Value.DestoryObject();
			_leftPanel = _leftPanel.Next;
		}
		
		private void HideRight()
		{
			_rightPanel.Value.DestoryObject();
			_rightPanel = _rightPanel.Previous;
		}

		/// <summary>
		/// Destroys every copy, keeps the original object, and starts over with a single tile at
		/// the original's current position.
		/// </summary>
		public void Clear()
		{
			foreach(var panelObj in _objects)
			{
				panelObj.DestoryObject();
			}
			_objects.Clear();
			Init();
		}
	};

	/// <summary> オフスクリーン検知の横座標の範囲をキャッシュしておく個数 </summary>
	public int cachedOffsetCount = 5;
	
	/// <summary> ステージの背景 </summary>
	public StagePanel[] panels;

	public GameObject cameraEffect;

	public float cameraDistanceCorrect;

	#region Unity Inspector
	/// <summary> 地面 </summary>
	public GameObject ground;
	
	/// <summary> 味方の配置位置 </summary>
	public Transform[] playersPosition;
	
	/// <summary> 敵の配置位置 </summary>
	public Transform[] enemiesPosition;
	
	/// <summary> ジャイアントボスの出現位置 </summary>
	public Transform giantBossPosition;

	/// <summary> オフスクリーン検知用のオフセット (主にユニット生成用) </summary>
	public OffscreenPoint[] offscreenPoints;
	
	/// <summary> 地面のライン座標 (主にSPパワー座標に用いる) </summary>
	public Transform groundLinePoint;
	
	/// <summary> 背景 </summary>
	public GameObject background;

	/// <summary> ループステージ用 </summary>
	public bool roop;
	
	/// <summary> ステージの壁 </summary>
	public GameObject[] walls;
	#endregion

	public BattleField fieldSpace;

	#region フィーバーで追加する要素
	public SpModePosition spModePosition;
	#endregion

	#region 距離表示
	public GameObject friendDistancePanel;
	#endregion

	[HideInInspector]
	public BattleFieldComponent field;

	private Animation _stageFilterAnimation;
	private BattleCamera _camera;

	/// <summary>
	/// Finish handlers queued by FadeIn and FadeOut. All queued handlers run together once, after
	/// the filter animation stops.
	/// </summary>
	private event Action _OnFinishFilterAnimation;

	private bool _enabledWall;
	private Vector2 _leftSide;
	private Vector2 _rightSide;

	private Dictionary<GameObject, int> _panelLayers = new Dictionary<GameObject, int>();

	public virtual Vector2 leftSidePosition { get { return _leftSide; } }
	public virtual Vector2 rightSidePosition { get { return _rightSide; } }
	public Vector3 groundLinePosition { get { return groundLinePoint.position; } }
	public float groundLineHeight { get { return ground.transform.position.y; } }
	public bool enabledWall { get { return _enabledWall; } }

	public virtual void slideWalls(float x) {}
	public virtual void slideWall(StageWall.WallType wallType, float x) {}

	/// <summary>
	/// Gets the camera, fades, panels and context subscriptions ready. InitPanel must follow the
	/// _camera assignment because each panel reads the camera transform and view width.
	/// </summary>
	protected override void OnInit()
	{
		_stageFilterAnimation = context.mainCamera.stageFilterAnimation;
		_stageFilterAnimation.gameObject.SetActive(false);

		// SurfaceEffect camera の子にくっつける
		if(cameraEffect != null)
		{
			cameraEffect.transform.parent = context.surfaceEffectCamera.transform;

			// GetComponentInChildren<Transform>() returns cameraEffect's own Transform first.
			// Iterating a Transform yields its direct children, so each direct child is turned
			// off.
			if (PlayerPrefs.GetInt("reduce_fx", 0) > 0)
			{
				foreach (Transform trans in cameraEffect.GetComponentInChildren<Transform>())
				{
					trans.gameObject.SetActive(false);
				}
			}
		}

		_camera = context.mainCamera;

		if(fieldSpace != null)
		{
			fieldSpace.Init(this);
		}
		
		InitPanel();

		context.OnInitWave += OnInitWave;
		context.OnContinue += OnContinue;

		context.OnMoveAnotherWorld += OnMoveAnotherWorld;
		context.OnComeBackAnoterWorld += OnComeBackAnoterWorld;
	}

	void Awake()
	{
	}

	/// <summary>
	/// In loop stages the walls are hidden, and the Left and Right offscreen points are dropped so
	/// only the remaining locations are used.
	/// </summary>
	void Start()
	{
		// ループの場合は壁と左右のオフスクリーン点を除く
		if(roop)
		{
			foreach(var wall in walls)
			{
				wall.SetActive(false);
			}

			// オフセット除外
			List<OffscreenPoint> newArray = new List<OffscreenPoint>();
			foreach(var offset in offscreenPoints)
			{
				if(offset.location == OffscreenPoint.PointLocation.Left)
				{
					continue;
				}
				else if(offset.location == OffscreenPoint.PointLocation.Right)
				{
					continue;
				}
				newArray.Add(offset);
			}
			offscreenPoints = newArray.ToArray();
		}

		_enabledWall = !roop;
		foreach(var wall in walls)
		{
			StageWall stageWall = wall.GetComponent<StageWall>();
			Vector3 pos = wall.transform.localPosition;
			// Outside boss battles the walls are pulled inward. For example, local x 10 becomes 7
			// before the world-space side limits are read.
			if(context.battleType != BattleType.Boss) {
				pos.x *= 0.7f;
			}
			wall.transform.localPosition = pos;

			switch(stageWall.type)
			{
			case StageWall.WallType.Left:
				_leftSide = wall.transform.position;
				break;

			case StageWall.WallType.Right:
				_rightSide = wall.transform.position;
				break;
			}
		}
	}

	void Update()
	{
		OnUpdate();
	}
	
	/// <summary>
	/// Panels update first. A pending fade callback then fires on the first frame the animation is
	/// no longer playing, and it is cleared so it runs only once.
	/// </summary>
	protected void OnUpdate()
	{
		UpdatePanel();

		if(_OnFinishFilterAnimation == null)
		{
			return;
		}

		if(_stageFilterAnimation.isPlaying)
		{
			return;
		}

		_OnFinishFilterAnimation();
		_OnFinishFilterAnimation = null;
	}

	public void ShowBackground()
	{
		background.SetActive(true);
	}

	public void HideBackground()
	{
		background.SetActive(false);
	}

	public bool IsVisible()
	{
		return background.activeSelf;
	}

	/// <summary>
	/// The background is shown at the start. OnFinishFadeIn later hides the filter object again and
	/// restores cameraEffect.
	/// </summary>
	public void FadeIn()
	{
		_OnFinishFilterAnimation += OnFinishFadeIn;
		background.SetActive(true);
		_stageFilterAnimation.Play("fadein");
	}

	private void OnFinishFadeIn()
	{
		_stageFilterAnimation.gameObject.SetActive(false);

		if(cameraEffect != null)
		{
			cameraEffect.SetActive(true);
		}
	}

	/// <summary>
	/// The filter object is activated so its animation can play, and cameraEffect is hidden at
	/// once. The background is turned off only when the fade ends.
	/// </summary>
	public void FadeOut()
	{
		_OnFinishFilterAnimation += OnFinishFadeOut;
		_stageFilterAnimation.gameObject.SetActive(true);
		_stageFilterAnimation.Play("fadeout");

		if(cameraEffect != null)
		{
			cameraEffect.SetActive(false);
		}
	}

	private void OnFinishFadeOut()
	{
		background.SetActive(false);
	}

	private void InitPanel()
	{
		foreach(var panel in panels)
		{
			panel.Init(_camera, cachedOffsetCount, cameraDistanceCorrect);
		}
	}

	private void UpdatePanel()
	{
		foreach(var panel in panels)
		{
			panel.Update();
		}
	}

	/// <summary>
	/// A new wave resets the scenery to the original tile and removes the field effect.
	/// </summary>
	private void OnInitWave()
	{
		ClearPanel();
		ResetField();
	}

	private void OnContinue()
	{
		ClearPanel();
	}

	public void ClearPanel()
	{
		foreach(var panel in panels)
		{
			panel.Clear();
		}
	}

	private void OnMoveAnotherWorld()
	{
		FadeOut();
		DisableWall();
	}

	private void OnComeBackAnoterWorld()
	{
		FadeIn();
		EnableWall();
	}

	/// <summary>
	/// The previous field component is finished before the new one is added for the given type.
	/// Init then runs with the battle context.
	/// </summary>
	public void SetField(FieldType fieldType)
	{
		if(field != null)
		{
			field.Finish();
		}

		switch(fieldType)
		{
		case FieldType.Ice:
			field = gameObject.AddComponent<IceField>();
			break;
		case FieldType.Poison:
			field = gameObject.AddComponent<PoisonField>();
			break;
		case FieldType.Wind:
			field = gameObject.AddComponent<WindField>();
			break;
		case FieldType.Lava:
			field = gameObject.AddComponent<LavaField>();
			break;
		case FieldType.HolyLight:
			field = gameObject.AddComponent<HolyLightField>();
			break;
		case FieldType.GravityForce:
			field = gameObject.AddComponent<GravityForceField>();
			break;
		}

		field.Init(context);
	}
	
	public virtual void SwitchNormalFeverStage(bool switchFromNormalToFever) {}

	public void SetInfinityField(FieldType fieldType)
	{
		SetField(fieldType);
		field.isInfinity = true;
	}

	/// <summary>
	/// After Finish, field is set to null, so a second call does nothing.
	/// </summary>
	public void ResetField()
	{
		if(field != null)
		{
			field.Finish();
		}
		field = null;
	}

	public void AddFieldObject(BattleField obj)
	{
		_fieldObjects.Add(obj);
	}

	public void RemoveFieldObject(BattleField obj)
	{
		_fieldObjects.Remove(obj);
	}

	public void SetFieldPanel(GameObject panel)
	{
		foreach(var fieldObj in _fieldObjects)
		{
			fieldObj.SetPanel(panel);
		}
	}
	
	/// <summary>
	/// A set, so adding the same object twice registers it once.
	/// </summary>
	private HashSet<BattleField> _fieldObjects = new HashSet<BattleField>();

	public void ClearFieldPanal()
	{
		foreach(var fieldObj in _fieldObjects)
		{
			fieldObj.ClearPanal();
		}
	}

	/// <summary>
	/// Does nothing in loop stages or when walls are already on, so walls turned off by the loop
	/// setup in Start are never turned back on.
	/// </summary>
	public void EnableWall()
	{
		if(roop)
		{
			return;
		}

		if(_enabledWall)
		{
			return;
		}

		_enabledWall = true;
		foreach(var wall in walls)
		{
			wall.SetActive(true);
		}
	}

	public void DisableWall()
	{
		if(roop)
		{
			return;
		}

		if(!_enabledWall)
		{
			return;
		}
		
		_enabledWall = false;
		foreach(var wall in walls)
		{
			wall.SetActive(false);
		}
	}
}
