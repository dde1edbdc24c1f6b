// The giant boss of a boss battle: its prefab and the parameter its parts start from.
[System.Serializable]
public class BattleBossData : BattleUnitData
{
}
