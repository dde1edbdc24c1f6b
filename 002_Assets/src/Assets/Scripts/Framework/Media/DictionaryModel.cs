// The downloaded localization dictionary (JSON text for Localization.setDictionary).
public class DictionaryModel
{
	public string LanguageCode;
	public string Dictionary;
}
