using UnityEngine;

/**
 * バリアユニットが受けるダメージ系アクション
 * */
public class BarrierDamageActions : DamageActions {
	
	//-----オーバーライド-----
	
	/**
	 * ノックバック処理
	 * */
	protected override void DealKnockBack(AttackRangeTrigger trigger){
	}
	/**
	 * 特定状態攻撃処理
	 * */
	protected override void DealBadStatus(AttackRangeTrigger trigger){
	}
}
