/*
 * Unit sort page whose four lifecycle overrides are all empty, so it adds nothing to its base
 * class.
 */
using UnityEngine;


/// <summary>
/// ユニットソート
/// </summary>
public class UnitSortPage : PageRoot
{
	#region 標準メソッド
	protected override void onOpen(params object[] parameters)
	{
	}

	protected override void onClose()
	{
	}

	protected override void onSuspend()
	{
	}

	protected override void onResume( params object[] parameters)
	{
	}
	#endregion
}
