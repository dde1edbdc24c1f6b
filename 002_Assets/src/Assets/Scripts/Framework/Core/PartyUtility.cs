// Flag values of the party models.
public static class PartyUtility
{
	public enum IsLeaderUnit
	{
		NO,
		YES,
	}

	public enum IsPartnerUnit
	{
		No,
		Yes,
	}

	public enum isPartyChanged
	{
		NOT_CHANGED,
		CHANGED,
	}

	public enum isPartSaveBattle
	{
		NOT_SAVED,
		SAVED,
	}
}
