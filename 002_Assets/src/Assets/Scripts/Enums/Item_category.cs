/// <summary>
/// Item category ids with gaps, from CARD at 1 to STAMP_DUNGEON at 10.
/// </summary>
public enum Item_category
{
    CARD = 1,
    ITEM = 2,
    MEDAL = 6,
    ACHIEVEMENT_FOR_PVP = 9,
    STAMP_DUNGEON = 10
}
