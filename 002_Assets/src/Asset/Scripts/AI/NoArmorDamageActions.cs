/*
 * Damage actions in which super armor never applies, for any damage.
 */
using UnityEngine;

public class NoArmorDamageActions : DamageActions {
    protected override bool IsSuperArmor(int damage) {
        return false;
    }
}
