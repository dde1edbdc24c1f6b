using System;

/// <summary>
/// スキル(リーダースキルなど)。条件がなければバトル中ずっと効き、
/// 条件があれば全てを満たした時から duration 秒(0 なら最後まで)効く
/// </summary>
[Serializable]
public class UnitSkillCommand
{
	public enum ConditionType
	{
		PartyHpRateBelow,	// 味方の合計HPの割合が value 以下
		ComboCountOver,		// コンボ数が value 以上
		WaveNumberOver,		// ウェーブ数が value 以上
		FeverTime,			// フィーバー中
	}

	[Serializable]
	public class Condition
	{
		public ConditionType type;
		public float value;
	}

	public float duration;
	public UnitSkillEffect[] effectList;
	public Condition[] conditionList;
}
