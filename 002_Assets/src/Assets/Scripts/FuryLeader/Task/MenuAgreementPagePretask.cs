/*
 * Does nothing before the terms of use page opens; OnStartConnection is empty.
 */
using UnityEngine;

/// <summary>
/// 利用規約ページのプリタスク
/// </summary>
public class MenuAgreementPagePretask : ConnectionTask
{
	public MenuAgreementPagePretask() : base()
	{
	}

	public override void OnStartConnection()
	{
	}
}
