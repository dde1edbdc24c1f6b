/*
 * Runs a fired projectile's lifetime. Init wires up its hit trigger and destroyer, and hides the
 * bullet while the battle is in another world. Update removes it on a 3 s timeout, a stall or a
 * drop below ground, or once hit particles finish. OnHit either removes it at once or freezes it
 * so its particles can play out.
 */
using UnityEngine;

public class BattleBullet : MonoBehaviour {

	public BulletRangeTrigger trigger;
    public BulletDestroyer destroyer;

	public GameObject bodyObject;
	public GameObject particleObject;

	private BattleContext _battleContext;

	private const float destoryLimitTime = 3.0f;
	private float _destoryTime;

	private bool _isHit;

	private float _groundHeight;

	public void Init(BattleContext battleContext) {
		_battleContext = battleContext;

        // LookRotation(forward, up) is the identity, so the trigger and destroyer stay
        // axis-aligned however the bullet itself is turned.
        var rotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);
        trigger.transform.rotation = rotation;
        destroyer.transform.rotation = rotation;

		trigger.Init (this);
        destroyer.Init(this);

		_destoryTime = Time.time + destoryLimitTime;

		if (particleObject != null) {
			particleObject.SetActive(true);
		}

		// 別世界に移動したときにこのオブジェクトが非表示になる処理
		_battleContext.OnMoveAnotherWorld += OnMoveAnotherWorld;
		// 戻ったときに表示する処理
		_battleContext.OnComeBackAnoterWorld += OnComeBackAnoterWorld;

		_groundHeight = _battleContext.stage.groundLineHeight;
	}
	
	void Update () {
		if (_isHit) {
			// _isHit is only set when particleObject exists, so this never reads a null object.
			if (IsFinishedParticles() == false) return;
			Destroy();
		} else {
			if (Time.time > _destoryTime) {
				Destroy();
			} else if (rigidbody.velocity.sqrMagnitude == 0.0f) {
				Destroy();
			} else if (transform.position.y < _groundHeight){
				Destroy();
			}
		}
	}

	/// <summary>
	/// Unsubscribes first so the context holds no handlers of a destroyed bullet.
	/// </summary>
	public void Destroy() {
		_battleContext.OnMoveAnotherWorld -= OnMoveAnotherWorld;
		_battleContext.OnComeBackAnoterWorld -= OnComeBackAnoterWorld;
		Object.Destroy(gameObject);
	}

	public void OnHit() {
		if (particleObject == null) {
			Destroy();
			return;
		} else {
			if (bodyObject != null) {
				bodyObject.SetActive(false);
			}
			_isHit = true;

			// Kinematic stops physics motion, and disabling both colliders prevents further hits
			// or destroyer collisions while particles play.
			rigidbody.isKinematic = true;
            trigger.collider2D.enabled = false;
            destroyer.collider2D.enabled = false;
		}
	}

	private void OnMoveAnotherWorld() {
		this.gameObject.SetActive(false);
	}

	private void OnComeBackAnoterWorld() {
		this.gameObject.SetActive(true);
	}

	private bool IsFinishedParticles() {
		return ParticleUtility.IsFinishedEmitParticles(particleObject.particleSystem );
	}
}
