/// <summary>
/// Sort orders for unit lists; each key has a descending member followed by its ascending one.
/// </summary>
public static class SortUtility
{
	public enum Parameter
	{
		GetOrderDesending,
		GetOrderAscending,
		RarityDesending,
		RarityAscending,
		KindDesending,
		KindAscending,
		UnitLvDesending,
		UnitLvAscending,
		AttackDesending,
		AttackAscending,
		DefenseDesending,
		DefenseAscending,
		AgilityDesending,
		AgilityAscending,
		MagicalPowerDesending,
		MagicalPowerAscending,
		DeckCostDesending,
		DeckCostAscending,
	}
}
