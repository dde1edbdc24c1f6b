/*
 * Base for unit AI components. It keeps a map from full-path animator state hashes to UnitAction
 * handlers, filled through the AddAction helpers and action components, and forwards Unity's
 * Update and FixedUpdate to virtual hooks. Init must run before use: it disables the component,
 * finds the Animator, then calls OnStart and InitActions. Enabling and disabling the component
 * turns the mode on and off. Finish-mode requests set a flag and pass to subclasses, which report
 * back to the brain.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * ユニットのAIのベースクラス
 * */
public abstract class UnitAIBase : MonoBehaviour {
	
	//-----プロテクト-----
	
	/**
	 * バトルの状態
	 * */
	protected BattleContext battleContext;
	
	/**
	 * Animator
	 * */
	protected Animator animator;
	/**
	 * モード終了のリクエストが来たかどうか
	 * */
	protected bool existsFinishModeRequest;
	/**
	 * 操作系
	 * */
	protected BattleUnitBrainBase brain;
	
	/**
	 * アクションマップ
	 * */
	protected Dictionary<int, UnitAction> actions = new Dictionary<int, UnitAction>();
	
	//-----パブリック-----
	
	/**
	 * 初期化
	 * */
	public void Init(){
		// Disabling first keeps Update from running before setup. Since animator is still null
		// here, OnDisable does nothing.
		enabled = false;
		animator = GetComponent<Animator>();
		OnStart();
		InitActions();
	}
	/**
	 * update
	 * */
	private void Update(){
		OnUpdate();
	}
	/**
	 * fixedUpdate
	 * */
	private void FixedUpdate(){
		OnFixedUpdate();
	}
	
	//-----プロテクト-----
	
	/**
	 * アニメーションハッシュ取得
	 * */
	protected int GetAnimatorHash(string animeName){
		// Names are hashed as full paths such as "Base Layer.idle", matching layer-0 nameHash
		// values.
		return GetAnimatorHash("Base Layer", animeName);
	}
	/**
	 * アニメーションハッシュ取得
	 * */
	protected int GetAnimatorHash(string layerName, string animeName){
		return Animator.StringToHash(layerName + "." + animeName);
	}
	
	//-----オーバーライド-----
	
	/**
	 * start
	 * */
	protected virtual void OnStart(){
	}
	/**
	 * アクション初期化
	 * */
	protected virtual void InitActions(){
	}
	/**
	 * update
	 * */
	protected virtual void OnUpdate(){
	}
	/**
	 * fixedUpdate
	 * */
	protected virtual void OnFixedUpdate(){
	}
	
	//-----プライベート-----
	
	/**
	 * モードオン
	 * */
	private void OnEnable(){
		// Enable and disable events are ignored until Init has set the animator.
		if(animator == null){
			return;
		}
		// The finish request flag starts clear on each enable.
		existsFinishModeRequest = false;
		OnEnableMode();
	}
	/**
	 * モード終了オフ
	 * */
	private void OnDisable(){
		if(animator == null){
			return;
		}
		OnDisableMode();
	}
	/**
	 * モード終了リクエスト受取
	 * */
	public void RequestFinishMode(BattleUnitMode mode){
		existsFinishModeRequest = true;
		OnRecivedFinishModeRequest(mode);
	}
	/**
	 * モードオン
	 * */
	protected virtual void OnEnableMode(){
	}
	/**
	 * モードオフ
	 * */
	protected virtual void OnDisableMode(){
	}
	/**
	 * モード終了受取
	 * */
	protected virtual void OnRecivedFinishModeRequest(BattleUnitMode mode){
	}
	/**
	 * 終了リクエストを許可する
	 * */
	protected void AllowFinishMode(){
		// brain is set by a subclass in OnStart (UnitAI does this), so these calls need Init to
		// have run.
		brain.OnAllowFinishMode();
	}
	/**
	 * 終了を通知する
	 * */
	protected void FinishMode(){
		brain.NoticeFinishMode(BattleUnitMode.Normal);
	}
	
	//-----プロテクト-----
	
	/**
	 * アクションを追加
	 * */
	protected void AddAction(string animeName, UnitAction action){
		// A later registration for the same animation replaces the earlier one.
		actions[GetAnimatorHash(animeName)] = action;
	}
	/**
	 * アクションコンポーネントを追加
	 * */
	protected T AddActionComponent<T>(string animeName) where T : UnitActionComponent{
		// Each call adds a fresh component to the game object.
		T action = gameObject.AddComponent<T>();
		actions[GetAnimatorHash(animeName)] = action;
		return action;
	}
	/**
	 * アクションを追加
	 * */
	protected void AddAction(string layerName, string animeName, UnitAction action){
		actions[GetAnimatorHash(layerName, animeName)] = action;
	}
	/**
	 * アクションコンポーネントを追加
	 * */
	protected T AddActionComponent<T>(string layerName, string animeName) where T : UnitActionComponent{
		T action = gameObject.AddComponent<T>();
		actions[GetAnimatorHash(layerName, animeName)] = action;
		return action;
	}
	/**
	 * フラグオフアクション追加
	 * */
	protected void AddAutoDisableFlagAction(string animeName){
		AutoDisableFlagUnitAction action = AddActionComponent<AutoDisableFlagUnitAction>(animeName);
	}
	/**
	 * フラグオフアクション追加
	 * */
	protected void AddAutoDisableFlagAction(string animeName, System.Action<AnimatorStateInfo> OnStart, System.Action OnFrame, System.Action<AnimatorStateInfo> OnFinish){
		// The handlers are assigned after the component is added and registered.
		AutoDisableFlagUnitAction action = AddActionComponent<AutoDisableFlagUnitAction>(animeName);
		action.OnStartHandler = OnStart;
		action.OnFrameHander = OnFrame;
		action.OnFinishHandler = OnFinish;
	}
	/**
	 * アクションコンポーネントを追加
	 * */
	protected T AddActionsComponent<T>(bool shared = false) where T : UnitActionsComponent{
		T actionComponent = null;
		if(shared){
			// Shared mode reuses an existing component of type T. When none exists, or shared is
			// false, a new one is added.
			actionComponent = GetComponent<T>();
		}
		if(actionComponent == null){
			actionComponent = gameObject.AddComponent<T>();
		}
		foreach(KeyValuePair<string, UnitAction> pair in actionComponent.GetHandlingActions()){
			// Keys from GetHandlingActions are hashed as Base Layer animation names and overwrite
			// existing entries.
			actions[GetAnimatorHash(pair.Key)] = pair.Value;
		}
		return actionComponent;
	}
	/**
	 * アクションコンポーネントを共有化して追加
	 * */
	protected T AddSharedActionsComponent<T>() where T : UnitActionsComponent{
		return AddActionsComponent<T>(true);
	}
	
	//-----パブリック-----
	
	/**
	 * ダメージ
	 * */
	public virtual void OnDamage(AttackRangeTrigger trigger){
	}
	/**
	 * 回復
	 * */
	public virtual void OnHeal(AttackRangeTrigger trigger){
	}
	/**
	 * パワーゲージの回復
	 * */
	public virtual void OnRecoverPower(RecoveryItemRangeTrigger trigger){
	}
	/**
	 * HP回復
	 * */
	public virtual void OnRecoverHp(RecoveryItemRangeTrigger trigger){
	}
	/**
	 * フィーバー通知
	 * */
	public virtual void OnFeverTime(RecoveryItemRangeTrigger trigger){
	}
	/**
	 * ユニットの削除通知
	 * */
	public virtual void OnRemoveUnit(BattleUnitBase removedUnit){
	}
}
