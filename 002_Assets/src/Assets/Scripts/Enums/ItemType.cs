/// <summary>
/// Declares no named members, so its values come only from integer casts.
/// </summary>
public enum ItemType
{
}
