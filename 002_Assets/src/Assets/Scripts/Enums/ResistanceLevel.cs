/// <summary>
/// Resistance level; None, its only member, is zero, the default.
/// </summary>
public enum ResistanceLevel
{
    None
}
