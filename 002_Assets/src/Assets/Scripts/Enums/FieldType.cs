/// <summary>
/// Battle field kinds, numbered from 0 in declaration order, with empty first.
/// </summary>
public enum FieldType
{
    empty,
    Normal,
    Ice,
    Poison,
    Wind,
    Lava,
    HolyLight,
    GravityForce
}
