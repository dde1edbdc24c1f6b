using UnityEngine;

/// <summary>
/// Damage text kinds, int values 0 (Normal) through 8 (Miss).
/// </summary>
public enum DamageTextType : int{
	Normal = 0,
	Heal = 1,
    Protect = 2,
    UpDamage = 3,
    DownDamage = 4,
    Critical = 5,
	Poison = 6,
    Curse = 7,
    Miss = 8,
}
