/*
 * Controls a unit patrolling forward at a fixed velocity in sp mode. Idle sends it into the
 * forward action unless it is airborne or disappearing, and forward drives rigidbody velocity
 * along its facing. A friend-party unit whose virtual distance passes MaxDistance is marked to
 * disappear: on the next idle start it is removed from battle and its die effect is loaded. Idle
 * frames then fade its sprite by the effect's progress, and the effect's destroy event destroys
 * the unit. While paralyzed or petrified, the unit is dragged forward so it stays within a set
 * distance behind the sp battle distance.
 */
using UnityEngine;

public class SpModeNormalAI : UnitAI
{
	/// <summary>
	/// Stays -1 for units outside a friend party, which never reach the distance check.
	/// </summary>
	public int MaxDistance = -1;
	public float distanceFromToReappearWhenOutsideOfScreen = 20.0f;
	public bool IsFriendParty = false;
	private GameObject _dieEffectObject;
	private ParticleSystem _dieEffectParticle;
	private UnitAnimationSetting _setting;
	private float _groundHeight;
	private AISetting _aiSetting;
	private bool readyToDisappear;
	private float velocity;
	private DamageActions _damageActions;
	
	protected override void OnStart ()
	{
		base.OnStart();
		AddAction("forward",new UnitActionHandler(this.OnStartForward,this.OnFrameForward,this.OnFinishForward));
		AddAction("idle",new UnitActionHandler(this.OnStartIdle,this.OnFrameIdle,this.OnFinishIdle));
		_damageActions = this.AddActionsComponent<DamageActions>(false);

		readyToDisappear = false;
		velocity = battleContext.setting.spMode.SpModePatrolVelocity;

		_groundHeight = this.battleContext.stage.groundLineHeight;
		_aiSetting = this.battleContext.setting.AI;

		if (this.unitContext.initialParameter.friendType == FriendType.FromParty1 || this.unitContext.initialParameter.friendType == FriendType.FromParty2) {
			IsFriendParty = true;
			// The limit is at least the setting's default distance.
			MaxDistance = Mathf.Max(this.unitContext.initialParameter.friendMaxDistance, battleContext.setting.spMode.SpModeFriendDefaultMaxDistance);
		}
	}
	
	protected override void OnUpdate ()
	{
		base.OnUpdate ();

		if (this.unitContext.parameter.badStatus != null) {
			if (this.unitContext.parameter.badStatus.status == BadStatus.Paralysis ||
			    this.unitContext.parameter.badStatus.status == BadStatus.Petrifaction) {
				// With the default of 20 and a battle distance of 100, the unit's x is held at 80
				// or more.
				var min = battleContext.spBattleMgr.distance - distanceFromToReappearWhenOutsideOfScreen;
				if ( transform.position.x < min){
					transform.position = new Vector3(min,transform.position.y,transform.position.z);
				}
			}
		}
	}

	protected override void OnEnableMode ()
	{
		base.OnEnableMode();
		rigidbody2D.velocity = Vector2.zero;
	}
	
	void OnStartForward (AnimatorStateInfo info)
	{
		unit.helper.LookAtRegular();
	}
	
	void OnFrameForward ()
	{
		// Facing comes from the sign of scale x, and vertical velocity is zeroed every frame.
		var forwardSign = Mathf.Sign(transform.localScale.x);
		rigidbody2D.velocity = new Vector2(forwardSign * velocity, 0);

		if (IsFriendParty) {

			SpModeDistanceCounter spDis = battleContext.spDisCounter;
			// Truncated to an int before comparing, so 12.9 counts as 12.
			var nowDistance = (int)spDis.GetVirtualDistance();
			Debug.Log("NowDis:" + nowDistance + " MaxDis:" + MaxDistance);

			//終点ギミックに埋まった場合の対策
			if (nowDistance > MaxDistance) {
				readyToDisappear = true;

				// Switching to Idle ends the forward action; OnStartIdle then carries out the
				// removal.
				unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
			}
		}
	}
	
	void OnFinishForward (AnimatorStateInfo info)
	{
		rigidbody2D.velocity = Vector2.zero;
	}
	
	void OnStartIdle (AnimatorStateInfo info)
	{
		if (readyToDisappear) {
			rigidbody2D.velocity = Vector2.zero;
			// Kinematic with its collider off, the unit no longer reacts to physics or contacts
			// while it fades.
			rigidbody2D.isKinematic = true;
			collider2D.enabled = false;
			battleContext.DieUnit(unit);
			_dieEffectObject = unit.effect.LoadDieEffect();
			_dieEffectParticle = _dieEffectObject.particleSystem;
			_setting = unit.animationSetting;
			
			var destroyer = _dieEffectObject.GetComponent<AutoDestory>();
			// The unit is destroyed only once the die effect object destroys itself.
			destroyer.OnDestoryObject += DestoryUnit;
		}
	}
	
	void OnFrameIdle ()
	{
		if (readyToDisappear) {
			// Alpha follows effect progress, with Lerp clamping to 0..1. For alphaStartFraction
			// 0.2 and alphaEndFraction 0.8, progress 0.2 gives 1, 0.5 gives 0.5 and 0.8 gives 0.
			var time = _dieEffectParticle.time / _dieEffectParticle.duration;
			var alpha = Mathf.Lerp(0,1,(time - _setting.alphaEndFraction) / (_setting.alphaStartFraction - _setting.alphaEndFraction));
			unit.spriteRenderer.color = new Color(1f,1f,1f,alpha);
		} else if (unitContext.parameter.isAir) {
			WaitFall();
		} else {
			unit.helper.LookAtRegular();
			// Each grounded idle frame sends the unit straight back into Forward.
			unit.helper.SetAnimatorState(UnitAnimatorState.Forward);
		}
	}
	
	void OnFinishIdle (AnimatorStateInfo info)
	{
		if (readyToDisappear) {
			rigidbody2D.velocity = Vector2.zero;
		}
	}

	protected void DestoryUnit () 
	{
		this.unit.helper.DestroyUnit();
	}

	protected override void OnRecivedFinishModeRequest (BattleUnitMode mode)
	{
		// Only requests for Normal mode are accepted; other modes are not allowed to finish here.
		if (mode == BattleUnitMode.Normal) {
			// The forced idle is skipped while petrified or paralyzed, but finishing is still
			// allowed.
			if (this.unitContext.parameter.badStatus == null || 
			    (this.unitContext.parameter.badStatus.status != BadStatus.Petrifaction  && this.unitContext.parameter.badStatus.status != BadStatus.Paralysis)) {
				this.unit.helper.SetAnimatorState(UnitAnimatorState.ForceIdle);
			}
			AllowFinishMode();
		}
	}

	void WaitFall ()
	{
		if (this.rigidbody2D.velocity.sqrMagnitude > this._aiSetting.velocityEpsilon) {
			return;
		}
		// Lands only when nearly still and within groundColisionEpsilon of the ground line.
		if (this.unit.height - this._groundHeight > this._aiSetting.groundColisionEpsilon) {
			return;
		}
		this.unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
		this.unitContext.parameter.isAir = false;
	}
}
