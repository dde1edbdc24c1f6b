using UnityEngine;

public enum BossAnimatorState : int{
	Idle = 0,			// 待機
	ForceIdle = 1,		// 退場
	LeftAttack1 = 10,	// 左攻撃1
	LeftAttack2 = 11,   // 左攻撃2
	LeftAttack3 = 12,   // 左攻撃3
	CenterAttack1 = 20, // 中央攻撃1
	CenterAttack2 = 21, // 中央攻撃2
	CenterAttack3 = 22, // 中央攻撃3
	RightAttack1 = 30,  // 右攻撃1
	RightAttack2 = 31,  // 右攻撃2
	RightAttack3 = 32,  // 右攻撃3
	Appear = 40,		// 登場
	LeftDie = 50,		// 死亡左
	CenterDie = 51,		// 死亡中央
	RightDie = 52,		// 死亡右
	Walk = 60,			// 歩く
	WalkEnd = 61,		// 歩き終わり
	AllAttack1 = 70,	// 全体攻撃1
	AllAttack2 = 71,	// 全体攻撃2
	AllAttack3 = 72,	// 全体攻撃3
}
