// The order is the index of BattleUnitRuntimeParameter.resistances.
public enum BadStatus
{
    None,
    Poison,
    Paralysis,
    Curse,
    Petrifaction,
    Blindness,
    Silence,
}
