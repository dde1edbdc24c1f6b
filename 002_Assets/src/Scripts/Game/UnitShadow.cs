/*
 * Draws a shadow sprite on the ground under a unit, sized from the unit's collider width. It
 * shrinks and fades as the unit rises, and it destroys itself when the unit is destroyed.
 */
using UnityEngine;

public class UnitShadow : UnitBaseBehaviour {

	private Vector3 _baseScale;
	private SpriteRenderer _renderer;
	private float _groundHeight;

	void Start() {
		var shadowSetting = context.setting.shadow;
		gameObject.layer = LayerMask.NameToLayer("Stage");
		_renderer = gameObject.AddComponent<SpriteRenderer>();
		_renderer.sortingLayerName = "AlwaysFront";
		_renderer.sprite = shadowSetting.unitShadow;

		var unitWidth = unit.boxCollider2D.size.x;
		_baseScale = Vector3.one * shadowSetting.scaleFactor * unitWidth;
		_groundHeight = context.stage.ground.transform.position.y;
	}

	protected override void OnInit() {
		unitContext.OnDestroy += OnJustDestroy;
	}

	void Update() {
		var unitPos = unit.transform.position;
		transform.position = new Vector3(unitPos.x, _groundHeight, unitPos.z);

		// Scale and alpha halve for each unit of height. Example: at y = 1 both are 0.5, at y = 2
		// both are 0.25, and at y = 0 both are 1.
		var scale = Mathf.Pow(2, -unitPos.y);
		transform.localScale = _baseScale * scale;
		_renderer.color = new Color(1, 1, 1, scale);
	}

	void OnJustDestroy() {
		Destroy(this.gameObject);
	}
}
