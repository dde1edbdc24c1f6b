/*
 * Test battle page that overrides only onOpen, with an empty body.
 */
using UnityEngine;

public class TestBattlePage : PageRoot
{
	protected override void onOpen( params object[] parameters)
	{
	}
}
