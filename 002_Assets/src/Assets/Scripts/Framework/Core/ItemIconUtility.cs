/*
 * Looks up an item's localized name from its category and id.
 */
using Daldatra;

public static class ItemIconUtility
{
	// "text_item_name_<category>_<id>", else "text_item_name_<category>".
	public static string GetItemName(int categoryId, int objectId)
	{
		string key = "text_item_name_" + categoryId + "_" + objectId;
		string name = Localization.getText(key);
		// A result equal to the key counts as missing, so the name for the whole category is used
		// instead.
		return name != key ? name : Localization.getText("text_item_name_" + categoryId);
	}
}
