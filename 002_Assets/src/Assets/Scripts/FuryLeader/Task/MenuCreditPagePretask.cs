/*
 * Does nothing before the credits page opens; OnStartConnection is empty.
 */
using UnityEngine;

/// <summary>
/// クレジットページのプリタスク
/// </summary>
public class MenuCreditPagePretask : ConnectionTask
{
	public MenuCreditPagePretask() : base()
	{
	}

	public override void OnStartConnection()
	{
	}
}
