/*
 * A drop item that is drawn toward one target unit and restores that unit's power when it moves to
 * another world. Its range trigger stays disabled until movement starts; after that, a hit on the
 * trigger destroys the item. A target that is missing at start, or that dies later, also removes
 * it.
 */
using UnityEngine;

public class RecoveryItem : DropItem {

	public RecoveryItemRangeTrigger trigger;
	
	/// <summary>
	/// 吸い寄せられるターゲットプロパティ
	/// </summary>
	public BattleUnit target {
		set {
			_target = value;
		}
	}
	BattleUnit _target;
	BoxCollider2D _targetBodyRect;

	protected override void OnInit() {
		base.OnInit();
		// 回復アイテムに当たり判定のコンポーネントが付いているので初期化時に無効化しておく
		trigger.gameObject.SetActive(false);
	}

	protected override void OnStart() {
		// 対象が最初からいなかった場合は削除
		if (_target == null) {
			Destroy();
			return;
		}
		_targetBodyRect = _target.boxCollider2D;
	}

	protected override bool ShouldDestroy() {
		if (_target == null) {
			return true;
		}

		// 対象が死亡した場合はアイテムを消す
		return _target.unitContext.parameter.isDead;
	}

	// 吸い込みエフェクトが終了して移動を開始する時に呼ばれる(この時点ではまだ移動はしていない)
	protected override void OnStartMoving() {
		trigger.target = _target;
		trigger.OnHit += OnHit;
		trigger.gameObject.SetActive(true);
	}

	void OnHit() {
		Destroy();
	}

	protected override Vector3 GetTargetPosition() {
		var pos = _target.transform.position;
		// This aims at the vertical centre of the body collider rather than the unit's origin.
		pos.y += _targetBodyRect.center.y;
		return pos;
	}

	// 別次元へ移動する時に呼ばれる：ターゲットを回復する
	protected override void OnMoveAnotherWorld() {
		_target.RecoverPower(trigger);
		base.OnMoveAnotherWorld();
	}
}
