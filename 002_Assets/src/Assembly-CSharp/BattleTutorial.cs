/*
 * Base for tutorial scripts: Init stores the battle context, then calls the overridable OnInit
 * hook.
 */
using UnityEngine;

public class BattleTutorial : MonoBehaviour
{
	private BattleContext _context;

	public BattleContext context
	{
		get
		{
			return this._context;
		}
	}

	public void Init(BattleContext context)
	{
		this._context = context;
		this.OnInit();
	}

	public virtual void OnInit()
	{
	}
}
