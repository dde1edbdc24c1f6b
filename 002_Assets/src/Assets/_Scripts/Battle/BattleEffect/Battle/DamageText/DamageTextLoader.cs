/*
 * On start, places an instance of the damage text prefab above the unit's box collider as a child
 * and keeps its DamageText. OnChangeHp sorts HP changes: losses go to attack or protect display
 * depending on whether the unit has a barrier, and gains go to heal display.
 */
using UnityEngine;

public class DamageTextLoader : UnitBaseBehaviour
{
    private DamageTextSetting _setting;
    private DamageText _text;

    void Start()
    {
        _setting = context.setting.damageText;

        if (_setting.damageTextPrefab == null)
        {
            return;
        }

        var go = Instantiate(_setting.damageTextPrefab, transform.position, transform.rotation) as GameObject;
        var trans = go.transform;
        trans.parent = transform;

        var box = unit.boxCollider2D;
        // The height is padding plus the collider's top: center 0.5, size 1 and padding 0.2 give
        // 1.2.
        trans.localPosition = new Vector3(0, _setting.padding + box.center.y + box.size.y/2, 0);

        _text = go.GetComponent<DamageText>();
    }

    private void OnChangeHp(int delta, int clumpedDelta)
    {
        // A delta of zero counts as a loss.
        if (delta <= 0)
        {
            if (unitContext.parameter.barrier == null)
            {
                ShowAttackDamage(-delta);
            }
            else
            {
                ShowProtectDamage(-delta);
            }
            return;
        }

		// A gain whose clumpedDelta is zero shows nothing; otherwise the clumped value, not the
		// raw delta, is shown.
		if (clumpedDelta == 0)
        {
            return;
        }

        ShowHealDamage(clumpedDelta);
    }

    private void ShowAttackDamage(int damage)
    {
    }

    private void ShowHealDamage(int damage)
    {
    }

    private void ShowProtectDamage(int damage)
    {
    }
}
