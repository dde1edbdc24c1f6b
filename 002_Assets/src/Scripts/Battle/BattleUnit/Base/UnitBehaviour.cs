/*
 * Init caches a BattleUnit with its battle and unit contexts, then calls the OnInit hook that
 * subclasses override.
 */
using UnityEngine;

public class UnitBehaviour : MonoBehaviour {
	protected BattleContext context;	
	protected BattleUnit unit;
	protected BattleUnitContext unitContext;
	
	public void Init(BattleUnit unit) {
		context = unit.battleContext;
		this.unit = unit;
	    unitContext = unit.unitContext;
		OnInit ();
    }
	
	protected virtual void OnInit() {
		
	}
}
