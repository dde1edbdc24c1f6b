/*
 * Drives a unit's animation-state actions. Init collects references, then gives every name in
 * animeNames an empty action unless one is already registered. Each Update compares the layer-0
 * state with the previous frame's state and calls OnFinish and OnStart on a change, or OnFrame
 * otherwise. FixedUpdate first pushes the unit back inside the stage walls and ground, then calls
 * OnPhysicsFrame. Heals and item pickups adjust hp, bad status and ultra skill power, and
 * AddDamageActionsComponent picks the damage handler by unit type and super armor.
 */
using UnityEngine;

/**
 * ユニットのAI
 * */
public abstract class UnitAI : UnitAIBase {
	
	//-----パブリック-----
	
	/**
	 * アニメーション名
	 * */
	public static string[] animeNames = new string[]{"idle", "attack", "attack2", "attack3", "attack_air", "forward_start", "forward", "forward_end", "back_start", "back", "back_end", "skill", "jump_start", "jump", "skill_air", "fall", "fall_end", "ultraskill_start", "ultraskill", "damage", "damage_end", "die", "destory", "appear"};
	/**
	 * 通常状態のアニメーション名
	 * */
	public static string[] normalAnimeNames = new string[]{"idle", "forward_start", "forward", "forward_end", "back_start", "back", "back_end"};
	/**
	 * スキル状態のアニメーション名
	 * */
	public static string[] skillAnimeNames = new string[]{"skill", "jump_start", "jump", "skill_air", "fall", "fall_end"};
	/**
	 * モード切替を無視するアニメーション名
	 * */
	public static string[] ignoreSwitchModeAnimeNames = new string[]{"damage", "damage_end", "die", "destory"};
	/**
	 * ダメージ状態のアニメーション名
	 * */
	public static string[] damageAnimeNames = new string[]{"damage", "damage_end"};
	
	
	//-----プロテクト-----
	
	/**
	 * ユニット
	 * */
	protected BattleUnit unit;
	/**
	 * バトル内でのユニットの状態
	 * */
	protected BattleUnitContext unitContext;
	/**
	 * 直前フレームのAnimatorState
	 * */
	protected AnimatorStateInfo preFrameAnimatorState;
	
	
	//-----オーバーライド-----
	
	/**
	 * start
	 * */
	protected override void OnStart(){
		// Runs from Init before InitActions, so these references are set before any action
		// registration that uses them.
		unit = GetComponent<BattleUnit>();
		battleContext = unit.battleContext;
		unitContext = unit.unitContext;
		brain = unit.brain;
	}	
	/**
	 * モードオン
	 * */
	protected override void OnEnableMode(){
		// Seeding with the current state keeps the first Update after enabling from treating it as
		// a change.
		preFrameAnimatorState = animator.GetCurrentAnimatorStateInfo(0);
	}
	/**
	 * アクション初期化
	 * animeNamesにあるアクションは
	 * 空アクションをインストールしておく
	 * */
	protected override void InitActions(){
		foreach(string animeName in animeNames){
			UnitAction action;
			// Only names without an entry get the empty action, so handlers registered earlier are
			// kept.
			actions.TryGetValue(GetAnimatorHash(animeName), out action);
			if(action != null){
				continue;
			}
			AddAction(animeName, EmptyUnitAction.instance);
		}
	}
	/**
	 * update
	 * */
	protected override void OnUpdate(){
		// During a transition the state is not sampled, so the finish/start pair fires once the
		// transition ends.
		if(animator == null || animator.IsInTransition(0)){
			return;
		}
		AnimatorStateInfo preFrameUnitAnimatorState = animator.GetCurrentAnimatorStateInfo(0);
		// The indexer throws if the current layer-0 state has no entry, so every state the
		// animator can reach must be registered.
		UnitAction nextAction = actions[preFrameUnitAnimatorState.nameHash];
		if(preFrameAnimatorState.nameHash != preFrameUnitAnimatorState.nameHash){
			UnitAction preFrameAction = actions[preFrameAnimatorState.nameHash];
			// The old action's OnFinish receives the new state's info, and the new action's
			// OnStart receives the old state's info.
			preFrameAction.OnFinish(preFrameUnitAnimatorState);
			nextAction.OnStart(preFrameAnimatorState);
		}else{
			nextAction.OnFrame();
		}
		preFrameAnimatorState = preFrameUnitAnimatorState;
	}	
	/**
	 * fixedUpdate
	 * */
	protected override void OnFixedUpdate(){
		// Wall correction runs even with no animator or during a transition.
		ForceRemoveWallInside();
		if(animator == null){
			return;
		}
		if(animator.IsInTransition(0)){
			return;
		}
		AnimatorStateInfo preFrameUnitAnimatorState = animator.GetCurrentAnimatorStateInfo(0);
		UnitAction nextAction = actions[preFrameUnitAnimatorState.nameHash];
		nextAction.OnPhysicsFrame();
	}
	
	//-----パブリック-----
	
	/**
	 * 回復して良い敵かどうか判定
	 * */
	public override void OnHeal(AttackRangeTrigger trigger){
		BattleUnitRuntimeParameter parameter = unitContext.parameter;
		// A unit at 0 hp gets no heal, no cure and no heal number.
		if(parameter.hp == 0){
			return;
		}
		BattleUnitRuntimeParameter attackerParameter = trigger.unit.unitContext.parameter;
		float attack = attackerParameter.attack * 0.4f * trigger.attackFactor;
		float defence = parameter.defence * 0.4f;
		// Example: attacker attack 100 and attackFactor 1.5 give 50 + 60 = 110 hp.
		int hp = (int)(50 + attack);
		// Hp changes only when below initial hp, but the cure, heal text and effect still happen
		// at full hp.
		if(parameter.hp < unitContext.initialParameter.hp){
			unitContext.UpdateHp(hp);
		}
		HeadBadStatus(trigger);
		unit.helper.ShowDamageText(hp, DamageTextType.Heal);
		if(CommonScene.isEffectEnabled){
			ShowHealEffect(trigger);
		}
	}
	/**
	 * 特殊状態の回復を処理する
	 * */
	private void HeadBadStatus(AttackRangeTrigger trigger){
		if(trigger.healBadStatus.Length == 0){
			return;
		}
		if(unitContext.parameter.badStatus == null){
			return;
		}
		// Only the entry matching the current bad status counts, and it clears that status with
		// its own probability.
		AttackRangeTrigger.HealBadStatus healBadStatus = trigger.GetHealBadStatus(unitContext.parameter.badStatus.status);
		if(healBadStatus == null){
			return;
		}
		if(!RandomUtility.IsHitPercent(healBadStatus.probability)){
			return;
		}
		unitContext.parameter.badStatus.ForceFinish();
	}
	/**
	 * パワーゲージ回復アイテム取得
	 * */
	public override void OnRecoverPower(RecoveryItemRangeTrigger trigger){
		float recoveryValue;
		if(trigger.point < 1f){
			// Points below 1 shrink by the factor once per esotericSkillCount; 0.5 with factor 0.8
			// and count 2 gives 0.32. Points of 1 or more pass unchanged.
			float badStatusRate = Mathf.Pow(battleContext.setting.dropItem.powerItemRecoveryDecreaseFactor, (float)unitContext.parameter.esotericSkillCount);
			recoveryValue = trigger.point * badStatusRate;
		}else{
			recoveryValue = trigger.point;
		}
		unitContext.UpdateUltraSkillPower(recoveryValue);
		if(CommonScene.isEffectEnabled){
			unit.effect.itemRecoveryEffect.Load();
		}
	}
	/**
	 * HP回復アイテム取得
	 * */
	public override void OnRecoverHp(RecoveryItemRangeTrigger trigger){
		BattleUnitRuntimeParameter parameter = unitContext.parameter;
		if(parameter.hp == 0){
			return;
		}
		// trigger.point is a fraction of initial hp; 0.3 with initial hp 1000 requests 300.
		int recoveryValue = unitContext.UpdateHp((int)(trigger.point * unitContext.initialParameter.hp));
		// No text or effect is shown when UpdateHp returns zero or less.
		if(recoveryValue <= 0){
			return;
		}
		unit.helper.ShowDamageText(recoveryValue, DamageTextType.Heal);
		if(CommonScene.isEffectEnabled){
			unit.effect.itemRecoveryEffect.Load();
		}
	}
	/**
	 * フィーバーアイテム取得
	 * */
	public override void OnFeverTime(RecoveryItemRangeTrigger trigger){
		// This effect loads without the isEffectEnabled check used by the other pickups.
		unit.effect.itemRecoveryEffect.Load();
		battleContext.battleFeverComponent.NoticeFever(false);
	}
	/**
	 * 回復エフェクト処理
	 * */
	private void ShowHealEffect(AttackRangeTrigger trigger){
		if(trigger.effect == null){
			return;
		}
		if(CommonScene.isEffectEnabled){
			trigger.effect.GetComponent<EffectLoader>().Load(unit);
		}
	}
	/**
	 * ダメージアクションコンポーネントの追加
	 * */
	public DamageActions AddDamageActionsComponent(){
		// Players and PvP enemies get the base DamageActions. Other units get
		// ArmorBreakDamageActions when their initial superArmorPoint is positive, and
		// NoArmorDamageActions otherwise. With shared false a new component is always added, and
		// its actions overwrite the map entries for their animations.
		if(unitContext.parameter.type == UnitType.Player || unitContext.parameter.type == UnitType.PvpEnemy){
			return AddActionsComponent<DamageActions>(false);
		}
		if(unitContext.initialParameter.superArmorPoint > 0){
			return AddActionsComponent<ArmorBreakDamageActions>(false);
		}
		return AddActionsComponent<NoArmorDamageActions>(false);
	}
	/**
	 * 壁に挟まっているのを強制排除
	 * */
	public void ForceRemoveWallInside(){
		// With no battle context yet, or with walls switched off, the unit is left alone.
		if(battleContext == null){
			return;
		}
		BattleStage stage = battleContext.stage;
		if(!stage.enabledWall){
			return;
		}
		BoxCollider2D boxCollider = unit.boxCollider2D;
		// The center is read once, so all three checks use the position from before any
		// correction, while unitPosition carries each fix into the next.
		Vector3 unitCenter = unit.center;
		Vector3 unitPosition = transform.position;
		Vector2 unitVelocity = rigidbody2D.velocity;
		// 左側
		if(unitCenter.x - boxCollider.size.x / 2f < stage.leftSidePosition.x){
			// The expression reduces to left side + half width + |center.x|. For example, left 0,
			// width 1 and center.x 0.2 put x at 0.7, and horizontal speed is zeroed.
			unitPosition.x = stage.leftSidePosition.x - Mathf.Abs(boxCollider.center.x) + (boxCollider.size.x / 2f) + Mathf.Abs(boxCollider.center.x) * 2;
			transform.position = unitPosition;
			unitVelocity.x = 0;
			rigidbody2D.velocity = unitVelocity;
		}
		// 右側
		if(stage.rightSidePosition.x < unitCenter.x + boxCollider.size.x / 2f){
			// This reduces to right side − half width − 3×|center.x|; right 10, width 1 and
			// center.x 0.2 give 8.9.
			unitPosition.x = stage.rightSidePosition.x - Mathf.Abs(boxCollider.center.x) - (boxCollider.size.x / 2f) - Mathf.Abs(boxCollider.center.x) * 2;
			unitVelocity.x = 0;
			transform.position = unitPosition;
			rigidbody2D.velocity = unitVelocity;
		}
		// 地面
		if(unitCenter.y + boxCollider.size.y / 2f < stage.ground.transform.position.y){
			unitPosition.y = stage.ground.transform.position.y + boxCollider.size.y / 2f;
			transform.position = unitPosition;
			unitVelocity.y = 0;
			rigidbody2D.velocity = unitVelocity;
		}
	}
	/**
	 * モード終了許可前にコンポーネントを無効化しておく
	 * whileでずっと無効チェックするとかでうまくいったけど
	 * 毎フレ無効チェックするくらいならってことで
	 * */
	public void PrepareApply(){
		// Disabling stops Update and FixedUpdate dispatch and, through OnDisable, calls
		// OnDisableMode.
		enabled = false;
	}
}
