// Flags that keep a second tap out while a button's work runs.
public class ButtonUtility : Singleton<ButtonUtility>
{
	public bool IsWorking { get; set; }
	public bool IsWorkingForBattleResult { get; set; }
}
