public enum BattleUnitMode : int
{
    Normal = 0, //通常
    Skill, //上スキル
    UltraSkill, //ウルトラスキル
    Inactive, //待機中
    InBarrier, //バリア中
    Appear,//出現中
    RunAway,//退場中
    SpModeNormal,//スペシャルモードの攻撃
    Win//勝利
};
