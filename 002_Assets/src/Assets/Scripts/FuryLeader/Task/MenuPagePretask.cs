/*
 * Queues a MenuRequest for MenuDataModel before the menu page opens, with no reply handler.
 */
using UnityEngine;


/// <summary>
/// メニューページのプリタスク
/// </summary>
public class MenuPagePretask : ConnectionTask
{
	public MenuPagePretask()
	{
	}

	public override void OnStartConnection()
	{
		GetData<MenuRequest, MenuDataModel>(null, false);
	}
}
