/*
 * Starts no requests and reserves nothing before the login bonus list page opens.
 */
using UnityEngine;
/// <summary>
/// ログインボーナス一覧ページのプリタスク
/// </summary>
public class LoginBonusListPagePretask : ConnectionTask
{
	public LoginBonusListPagePretask()
	{
	}

	public override void OnStartConnection()
	{
	}
}
