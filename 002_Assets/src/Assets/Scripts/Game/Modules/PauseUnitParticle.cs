/*
 * Binds its inherited Pause and Resume to a unit's hide and show events; Init must run before
 * Start.
 */
using UnityEngine;

public class PauseUnitParticle : PauseParticle
{
    private BattleUnitContext _context;

    public void Init(BattleUnitBase unit)
    {
        _context = unit.unitContext;
    }

    private void Start()
    {
        _context.OnHide += Pause;
        _context.OnShow += Resume;
    }

    private void OnDestroy()
    {
        _context.OnHide -= Pause;
        _context.OnShow -= Resume;
    }
}
