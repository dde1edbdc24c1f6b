/// <summary>
/// Numeric values of unit master fields, given as named enum members.
/// </summary>
public static class Consts
{
	// unitMst.battleType
	public enum BATTLE_TYPE
	{
		REFILL = 4,
	}

	// unitMst.majorCharacter
	public enum MAJOR_CHARACTER
	{
		YES = 1,
	}
}
