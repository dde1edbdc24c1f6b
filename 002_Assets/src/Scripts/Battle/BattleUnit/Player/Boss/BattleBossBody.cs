/*
 * A boss body part whose defeat takes both side parts down with it; its init step attaches a
 * BossBodyAI component as its AI.
 */
using UnityEngine;

public class BattleBossBody : BattleBossPart {
	
	protected override void OnInit(BattleContext context) {
		
		ai = gameObject.AddComponent<BossBodyAI>();
	}

	public override void OnHpZero() {
		// Parts already at zero hp are skipped, so this path does not call their OnHpZero again.
		if(boss.leftPart.unitContext.parameter.hp > 0) {
			boss.leftPart.unitContext.UpdateHp(-boss.leftPart.unitContext.parameter.hp);
			boss.leftPart.OnHpZero();
		}
		if(boss.rightPart.unitContext.parameter.hp > 0) {
			boss.rightPart.unitContext.UpdateHp(-boss.rightPart.unitContext.parameter.hp);
			boss.rightPart.OnHpZero();
		}
		base.OnHpZero();
	}
}
