/*
 * Handles a unit being hit. StartAction applies damage, bad status, drops and effects, then uses
 * per-animation super armor rates to decide whether the hit interrupts the unit with a damage
 * motion and knockback. OnInit registers handlers for the damage states. These handlers poll each
 * frame until the motion time has passed and the unit is grounded and settled. They then restore
 * the collider material and either raise OnDie or return the animator to idle. Subclasses adjust
 * damage, super armor wear and the finish check through the virtual hooks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/**
 * ユニットが受けるダメージ系アクション
 * */
public class DamageActions : UnitActionsComponent {
	/*
	 * 開始アクション
	 * */
	public event Action OnStart;
	/*
	 * 死亡アクション
	 * */
	public event Action OnDie;
	
	//-----パブリック-----
	
	/**
	 * スーパーアーマーパラメータの読み込み
	 * */
	public void InitNormalSuperArmor(float normalRate, float[] attacksRate){
		// Every normal-state animation shares normalRate. A null or empty attacksRate leaves
		// attack animations without an entry, so IsSuperArmor reads a rate of 0 for them.
		foreach(string animeName in UnitAI.normalAnimeNames){
			AddSuperArmorRate(animeName, normalRate);
		}
		if(attacksRate == null || attacksRate.Length == 0){
			return;
		}
		// attacksRate[0] goes to "attack" and later entries go to "attack2", "attack3" and so on;
		// a three-element array covers attack, attack2 and attack3.
		AddSuperArmorRate(UnitAI.animeNames[1], attacksRate[0]);
		for(int i = 1; i < attacksRate.Length; i++){
			AddSuperArmorRate("attack" + (i + 1), attacksRate[i]);
		}
	}
	/**
	 * スーパーアーマーパラメータの読み込み
	 * */
	public void InitSkillSuperArmor(float rate){
		foreach(string animeName in UnitAI.skillAnimeNames){
			AddSuperArmorRate(animeName, rate);
		}
		// The skill rate also goes to the normal-state animations, so whichever Init call runs
		// last decides their value.
		foreach(string animeName in UnitAI.normalAnimeNames){
			AddSuperArmorRate(animeName, rate);
		}
	}
	/**
	 * スーパーアーマー率の追加
	 * */
	private void AddSuperArmorRate(string animeName, float rate){
		// Keys are full-path hashes of "Base Layer.<name>", matching the nameHash that
		// IsSuperArmor reads from layer 0.
		_superArmorRate[Animator.StringToHash("Base Layer." + animeName)] = rate;
	}
	/*
	 * 各アクションコンポーネントの初期化
	 * */
	protected override void OnInit(){
		// The damage state gets start and per-frame handlers, while damage_end only runs the end
		// checks each frame.
		AddAction(UnitAI.ignoreSwitchModeAnimeNames[0], new UnitActionHandler(OnStartDamage, OnFrameDamage, UnitActionHandler.DoNothing));
		AddAction(UnitAI.ignoreSwitchModeAnimeNames[1], new UnitActionHandler(OnFrameDamageEnd));
		parameter = unitContext.parameter;
		_groundHeight = battleContext.stage.groundLineHeight;
		_setting = battleContext.setting.AI;
	}
	/**
	 * ダメージ処理開始
	 * */
	public void StartAction(AttackRangeTrigger trigger){
		// A dead unit ignores further hits unless overkill mode is on.
		if(unitContext.parameter.isDead && !unitContext.parameter.isOverkillMode){
			return;
		}
		attackerParameter = trigger.unit.unitContext.parameter;
		unit.IncrementCombo(trigger);
		// ダメージ処理
		int damage = DealDamage(trigger);
		// 特定状態攻撃処理
		DealBadStatus(trigger);
		// Drops come only in PvP or when an enemy is hit, and never from ultra skill attacks.
		if(battleContext.battleType == BattleType.Pvp || unitContext.parameter.type == UnitType.Enemy){
			if(attackerParameter.attackType != BattleUnitRuntimeParameter.AttackType.UltraSkill){
				unit.helper.DrawDamageDropItem();
			}
		}
		// ダメージエフェクト再生
		ShowDamageEffect(trigger);
		// ヒット演出再生
		trigger.OnHitEffect();
		// 初動速度のリセット
		unitContext.parameter.knockBackInitialVelocity = Vector2.zero;
		// 死んでいる場合
		if(unitContext.parameter.isDead){
			// The initial velocity was cleared just above, so it stays zero unless DealKnockBack
			// sets it. A unit killed by this very hit still gets the damage motion, and only
			// overkill mode adds voice and knockback.
			StartDamageMotion(trigger);
			if(unitContext.parameter.isOverkillMode){
				unit.voice.PlayDamageVoice();
				DealKnockBack(trigger);
			}
			return;
		}
		// 生きていてスーパーアーマー中の場合
		DealSuperArmorDamage(trigger);
		// The armor check uses the damage returned by DealDamage. With allowOverKill set, armor
		// never blocks the motion. The value returned by DealSuperArmorDamage is not used here.
		if(!unitContext.parameter.allowOverKill && IsSuperArmor(damage)){
			return;
		}
		StartDamageMotion(trigger);
		unit.voice.PlayDamageVoice();
		// 攻撃側か壁によるノックバック処理
		DealKnockBack(trigger);
	}
	/**
	 * ダメージモーションの開始
	 * */
	private void StartDamageMotion(AttackRangeTrigger trigger){
		unit.helper.SetAnimatorState(UnitAnimatorState.Damage);
		// Max keeps the finish time at least one maximum frame step in the future, so a zero
		// motionTime cannot end the motion in the same frame.
		parameter.damageMotionFinishTime = Time.time + Mathf.Max(trigger.motionTime, Time.maximumDeltaTime);
	}
	/**
	 * ダメージ処理
	 * */
	protected virtual int DealDamage(AttackRangeTrigger trigger){
		return unit.helper.DealDamage(trigger);
	}
	/**
	 * スーパーアーマ劣化ダメージ処理
	 * */
	protected virtual int DealSuperArmorDamage(AttackRangeTrigger trigger){
		// The base hook does nothing and reports 0.
		return 0;
	}
	/**
	 * 特定状態攻撃処理
	 * */
	protected virtual void DealBadStatus(AttackRangeTrigger trigger){
		unit.helper.DealBadStatus(trigger);
	}
	/**
	 * ノックバック処理
	 * */
	protected virtual void DealKnockBack(AttackRangeTrigger trigger){
		// Zero force leaves the velocity untouched.
		if(trigger.knockBackForce == 0){
			return;
		}
		// 角度
		float angle = trigger.knockBackAngle * Mathf.Deg2Rad;
		// 力
		float power = trigger.knockBackForce / rigidbody2D.mass;
		// 速度
		Vector2 knockBackVelocity = new Vector2(power * Mathf.Cos(angle), power * Mathf.Sin(angle));
		// 攻撃側の位置に応じて発射角度を変える
		knockBackVelocity.x *= Mathf.Sign(trigger.transform.lossyScale.x);
		// Example: force 10, mass 2 and angle 45° give power 5 and about (3.54, 3.54). The
		// vertical part is then scaled by 1.2 to the power of minus local y: 1 at y 0, about 0.83
		// at y 1 and 1.2 at y -1.
		knockBackVelocity.y *= Mathf.Pow(1.2f, -transform.localPosition.y);
		// ユニットのいる方向にスイングしていた場合
		if((transform.localScale.x > 0 && knockBackVelocity.x > 0) || (transform.localScale.x < 0 && knockBackVelocity.x < 0)){
			knockBackVelocity.x = -knockBackVelocity.x;
		}
		rigidbody2D.velocity = knockBackVelocity;
		unitContext.parameter.knockBackInitialVelocity = knockBackVelocity;
		// A grounded unit pushed purely sideways keeps its normal material and grounded state.
		if(!unitContext.parameter.isAir && (Mathf.Abs(knockBackVelocity.y) < float.Epsilon)){
			return;
		}
		collider2D.sharedMaterial = battleContext.setting.AI.damageUnitMaterial;
		// Switching the collider off and on makes the new shared material apply.
		collider2D.enabled = false;
		collider2D.enabled = true;
		// ジャンプ中ダメージ状態フラグのオン
		unitContext.parameter.isAir = true;
	}
	
	//-----プロテクト-----
	
	/**
	 * スーパーアーマー
	 * ほんとは継承でわけわけするとイケてるんだけど、全員一緒にした方が楽だし、依存するのもあれなので1クラスにしました。
	 * */
	protected virtual bool IsSuperArmor(int damage){
		// The rate comes from the current layer-0 state, and states without an entry give 0.
		AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
		float armorRate;
		_superArmorRate.TryGetValue(info.nameHash, out armorRate);
		// 攻撃を受けたときのスーパーアーマ値
		float preDamageSuperArmorRate = armorRate;
		// アイテムによって増加する積極系スーパーアーマー用パラメータ
		armorRate += unitContext.parameter.armorRateUp / 100f;
		// The clamp to 1 happens before the combo bonus, so the final rate can exceed 1.
		if(armorRate > 1){
			armorRate = 1;
		}
		BattleUnitRuntimeParameter parameter = unitContext.parameter;
		UnitAISetting unitAISetting = unit.aiSetting;
		// 攻撃をしている場合は一定時間スーパーアーマーを増加
		if(0 < parameter.combo){
			float comboDuration = Time.time - parameter.ongoingComboStartTime;
			float extraAccessionDuration = Mathf.Max(0, comboDuration - unitAISetting.enemySuperArmorAccessionStartTime);
			float addArmorRate = extraAccessionDuration * unitAISetting.enemySuperArmorAccessionValuePerSecond;
			armorRate += addArmorRate;
		}
		// Example: state rate 0.3 plus armorRateUp 20 gives 0.5. A combo running 3 s with a start
		// time of 1 s and 0.1 per second adds 0.2, for 0.7. With initial hp 1000, any damage below
		// 700 is absorbed.
		return (damage < unitContext.initialParameter.hp * armorRate);
	}
	
	//-----プライベート-----
	
	/**
	 * ダメージアクション開始
	 * */
	private void OnStartDamage(AnimatorStateInfo info){
		// The state info passed in is unused; OnStart listeners hear of every entry into the
		// damage state.
		unit.helper.SetAnimatorState(UnitAnimatorState.DamageMotion);
		if(OnStart != null){
			OnStart();
		}
	}
	/**
	 * ダメージアクション
	 * */
	private void OnFrameDamage(){
		unit.helper.SetAnimatorState(UnitAnimatorState.DamageMotion);
		// Runs the same end checks as damage_end, so the motion can finish from the damage state
		// itself.
		OnFrameDamageEnd();
	}
	/**
	 * ダメージアクション終了
	 * */
	private void OnFrameDamageEnd(){
		// ダメージモーションが終わってない時
		if(unitContext.parameter.damageMotionFinishTime > Time.time){
			// Each early return below waits for a later frame, and the gates are checked in this
			// order.
			return;
		}
		// まだ何らかの方法で宙を彷徨っている
		if(unit.height - _groundHeight > _setting.groundColisionEpsilon){
			return;
		}
		// ジャンプ中ダメージ状態フラグのオフ
		unitContext.parameter.isAir = false;
		// 地形判定
		// 地形判定に時間がかかる場合がある
		if(rigidbody2D.velocity.sqrMagnitude > _setting.velocityEpsilon && unitContext.parameter.damageMotionFinishTime + Time.maximumDeltaTime > Time.time){
			return;
		}
		collider2D.sharedMaterial = battleContext.setting.AI.normalUnitMaterial;
		collider2D.enabled = false;
		collider2D.enabled = true;
		// 死亡ダメージ処理
		if(parameter.isDead && OnDie != null){
			OnDie();
			return;
		}
		// モード終了可能フラグのチェック
		if(!ShouldFinishDamageMotion()){
			return;
		}
		// ダメージを受けてからのモーション時間が足りない場合
		if(!unitContext.IsFinishDamageMotion()){
			return;
		}
		// Reached only when the unit is alive, or dead with no OnDie listener, and both finish
		// checks pass.
		unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
	}
	/**
	 * モード終了可能判定
	 * */
	protected virtual bool ShouldFinishDamageMotion(){
		return true;
	}
	/**
	 * ダメージエフェクト読み込み
	 * */
	private void ShowDamageEffect(AttackRangeTrigger trigger){
		if(trigger.effect == null){
			return;
		}
		trigger.effect.GetComponent<EffectLoader>().Load(unit);
	}
	
	//-----プライベート-----
	
	/**
	 * ユニットのパラメータ
	 * */
	protected BattleUnitRuntimeParameter parameter;
	/**
	 * ダメージを与えてきた相手のパラメータ
	 * */
	protected BattleUnitRuntimeParameter attackerParameter;
	/**
	 * 高度
	 * */
	private float _groundHeight;
	private AISetting _setting;
	/**
	 * アニメーションごとのスーパーアーマー率
	 * */
	private Dictionary<int, float> _superArmorRate = new Dictionary<int, float>();
	/**
	 * 何もしないデフォルトアクション
	 * */
	private static void EmptyAction(){
	}
}
