/// <summary>
/// 五芒星(アビリティボード)。メニューから開く時の BGM の種類(PentagramPageController.pentagramBGMToPlay)
/// </summary>
public static class PentagramController
{
	public enum PentagramBGMType
	{
		Normal,
	}
}
