// Pages a detail page returns to.
public enum PageName
{
	None,
	SummonTopPage,
	UnitTopPage,
}
