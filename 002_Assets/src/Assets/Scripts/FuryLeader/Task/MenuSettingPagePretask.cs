/*
 * Does nothing before the settings page opens; OnStartConnection is empty.
 */
using UnityEngine;

/// <summary>
/// 設定ページのプリタスク
/// </summary>
public class MenuSettingPagePretask : ConnectionTask
{
	public MenuSettingPagePretask()
	{
	}

	public override void OnStartConnection()
	{
	}
}
