/// <summary>
/// Holds the nested item type ids: UNIT 1, EVOLUTION_MATERIAL 8 and EVOLUTION_MATERIAL_NG 88.
/// </summary>
public class ItemInfo
{
    public enum ItemType
    {
        UNIT = 1,
        EVOLUTION_MATERIAL = 8,
        EVOLUTION_MATERIAL_NG = 88
    }
}
