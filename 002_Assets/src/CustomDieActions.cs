/*
 * Runs a unit's death by registering "die" and "destroy" actions, playing the die animation and
 * voice, and removing the unit on destroy. For enemy units, when GetOurs() is empty, init sets the
 * time scale to 1.2 and destroy resets play speed.
 */
using UnityEngine;

/**
 * 死亡アクション
 * */
public class CustomDieActions : DieActions {
	/*
	 * アクション初期化
	 * */
	protected override void OnInit(){
		AddAction("die", new UnitActionHandler(OnStartDie, UnitActionHandler.DoNothing, UnitActionHandler.DoNothing));
		AddAction("destroy", new UnitActionHandler(OnFrameDestory));
		if(unitContext.parameter.type == UnitType.Enemy){
			if(unit.helper.GetOurs().Count == 0){
				Singleton<TimeManager>.Instance.SetTimeScale(1.2f, false);
			}
		}
	}
	/*
	 * アニメーションを開始する
	 * */
	protected override void StartAnimation(){
		unit.helper.SetAnimatorState(UnitAnimatorState.Die);
		unit.voice.PlayDieVoice();
	}
	/**
	 * 死亡開始
	 * */
	private void OnStartDie(AnimatorStateInfo info){
		unit.helper.SetAnimatorState(UnitAnimatorState.Idle);
	}
	/*
	 * 削除処理
	 * */
	private void OnFrameDestory(){
		// Uses the same check as OnInit, so the 1.2 time scale set there is reset before the unit
		// is removed.
		if(unitContext.parameter.type == UnitType.Enemy){
			if(unit.helper.GetOurs().Count == 0){
				Singleton<TimeManager>.Instance.ResetPlaySpeed();
			}
		}
		DestoryUnit();
	}
}
