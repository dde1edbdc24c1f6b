/*
 * Base for components that fill a table of animation names to UnitAction. On every enable it
 * caches the unit, contexts and animator, then calls OnInit, where subclasses register actions.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitActionsComponent : MonoBehaviour {
    protected BattleUnit unit;
    protected BattleContext battleContext;
    protected BattleUnitContext unitContext;
    protected Animator animator;
    protected Dictionary<string, UnitAction> actions = new Dictionary<string, UnitAction>();

    private void OnEnable() {
        unit = GetComponent<BattleUnit>();
        battleContext = unit.battleContext;
        unitContext = unit.unitContext;
        animator = GetComponent<Animator>();
        OnInit();
    }

    protected virtual void OnInit() {
    }

    /// <summary>
    /// Returns the live dictionary, so callers see later registrations.
    /// </summary>
    public Dictionary<string, UnitAction> GetHandlingActions() {
        return actions;
    }

    protected void AddAction(string animeName, UnitAction action) {
        // The indexer overwrites an existing name, so re-running OnInit on a later enable does not
        // throw.
        actions[animeName] = action;
    }
}
