/*
 * A page type whose open, close, suspend and resume overrides and OnGUI callback are all empty, so
 * it adds no behaviour over PageRoot.
 */
using UnityEngine;
using Daldatra;

public class EvolutionMaterialPage : PageRoot
{

	#region default

	protected override void onOpen(params object[] parameters)
	{
	}
	
	protected override void onClose()
	{
	}
	
	protected override void onSuspend()
	{
	}
	
	protected override void onResume(params object[] parameters)
	{
	}
	void OnGUI()
	{
	}
	#endregion default
}
