/*
 * Base component for a unit: Init caches the unit and its battle and unit contexts, then calls the
 * OnInit hook for subclasses.
 */
using UnityEngine;

public class UnitBaseBehaviour : MonoBehaviour {
	protected BattleContext context;	
	protected BattleUnitBase unit;
	protected BattleUnitContext unitContext;
	
	public void Init(BattleUnitBase unit) {
		context = unit.battleContext;
		this.unit = unit;
	    unitContext = unit.unitContext;
		OnInit ();
    }
	
	protected virtual void OnInit() {
		
	}
}
