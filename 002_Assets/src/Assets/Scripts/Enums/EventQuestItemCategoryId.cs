/// <summary>
/// Event quest item category ids; Dummy, value 0, is the only member.
/// </summary>
public enum EventQuestItemCategoryId
{
    Dummy = 0
}
