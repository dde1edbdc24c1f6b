/// <summary>
/// 地図ページのプリタスク
/// </summary>
public class MapPageWorldPretask : ConnectionTask
{
	public MapPageWorldPretask() : base()
	{
	}
}
