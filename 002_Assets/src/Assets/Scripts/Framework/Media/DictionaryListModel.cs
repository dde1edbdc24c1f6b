using Daldatra;
using UnityEngine;

// The localization dictionary of the device's language, downloaded from <server>/assets/dictionary/<language>.json.
public static class DictionaryListModel
{
	private static DictionaryModel dictionary;
	// The reservations not fetched yet; ConnectionTaskManager fetches them.
	internal static readonly DownloadQueue queue = new DownloadQueue(loaded);

	// force: fetched again even when loaded.
	public static void ReserveLoad(bool force)
	{
		string code = Localization.getLanguageCode();
		if (!force && dictionary != null && dictionary.LanguageCode == code) return;
		queue.Reserve(code, APIConfig.API_SERVER_URL + "/assets/dictionary/" + code + ".json");
	}

	public static DictionaryModel GetDictionaryModel()
	{
		return dictionary;
	}

	private static string loaded(string code, WWW www)
	{
		string text = www.text.Trim();
		if (!text.StartsWith("{")) return "not a dictionary";
		dictionary = new DictionaryModel { LanguageCode = code, Dictionary = text };
		return null;
	}
}
