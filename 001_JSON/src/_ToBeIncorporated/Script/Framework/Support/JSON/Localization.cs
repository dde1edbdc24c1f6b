using UnityEngine;
using System.Collections.Generic;

namespace Daldatra {
	public static class Localization {
		private static Dictionary<SystemLanguage, string> languageMap;
		private static JSONData languageData;
		private static string systemCode = string.Empty;
		private static string defaultCode = string.Empty;
		private static void initializeLanguageMapping() {
				languageMap = new Dictionary<SystemLanguage, string>();
			languageMap.Add(SystemLanguage.English, "en");
			languageMap.Add(SystemLanguage.French, "fr");
			languageMap.Add(SystemLanguage.German, "de");
		}
		
		private static void loadLanguage(string code) {
			if (string.IsNullOrEmpty(code) == false) {
				TextAsset textAsset = Resources.Load("Localizations/Localization-" + code) as TextAsset;
				if (textAsset != null) {
					languageData.addJSON(textAsset.text);
				}
			}
		}
		
		/// <summary>
		/// Loads the default localization file and then loads the localization file specified by Application.systemLanguage
		/// </summary>
		public static void initialize() {
			initialize(Application.systemLanguage);
		}
		
		/// <summary>
		/// Loads the default localization file and then loads the localization file specified by systemLanguage
		/// </summary>
		public static void initialize(SystemLanguage systemLanguage) {
			initialize(systemLanguage, SystemLanguage.English);
		}
		
		/// <summary>
		/// Loads the localization file specified by defaultLanguage and then loads the localization file specified by systemLanguage
		/// </summary>
		public static void initialize(SystemLanguage systemLanguage, SystemLanguage defaultLanguage) {
			if (languageMap == null) {
				initializeLanguageMapping();
			}
			if (languageData == null) {
				languageData = new JSONData();
			} else {
				languageData.clear();
			}
			if (languageMap.TryGetValue(defaultLanguage, out defaultCode)) {
				loadLanguage(defaultCode);
			}
			if (languageMap.TryGetValue(systemLanguage, out systemCode)) {
				if (defaultCode != systemCode) {
					loadLanguage(systemCode);
				}
			} else {
				systemCode = defaultCode;
			}
		}
		
		/// <summary>
		/// Returns available language codes
		/// </summary>
		public static string[] getAvailableLanguages() {
			if (languageData == null) {
				initialize();
			}
			string[] availableLanguages = new string[languageMap.Count];
			languageMap.Values.CopyTo(availableLanguages, 0);
			return availableLanguages;
		}
		
		/// <summary>
		/// Returns system language code
		/// </summary>
		public static string getLanguageCode() {
			if (languageData == null) {
				initialize();
			}
			return systemCode;
		}
		
		public static string getSelectedLanguage() {
			if (languageData == null) {
				initialize();
			}
			return languageData.getString("selected_language", systemCode);
		}
		
		/// <summary>
		/// Retrieves localized text  
		/// </summary>
		public static string getText(string text) {
			if (languageData == null) {
				initialize();
			}
			if (string.IsNullOrEmpty(text)) {
				return string.Empty;
			}
			text = languageData.getString(text, text);
			text = text.Replace("\\n", "\n").Replace("\\r", "\r");
			return text;
		}
		/// <summary>
		/// Loading language specific resources  
		/// </summary>
		public static Object loadResource(string resourceName) {
			if (languageData == null) {
				initialize();
			}
			if (string.IsNullOrEmpty(resourceName)) {
				return null;
			}
			Object resouce = null;
			if (resouce == null && string.IsNullOrEmpty(systemCode) == false) {
				resouce = Resources.Load(resourceName + "-" + systemCode);
			}
			if (resouce == null && string.IsNullOrEmpty(defaultCode) == false && defaultCode != systemCode) {
				resouce = Resources.Load(resourceName + "-" + defaultCode);
			}
			if (resouce == null) {
				resouce = Resources.Load(resourceName);
			}
			return resouce;
		}
		
		public static void setDictionary(string data) {
			if (languageData == null) {
				initialize();
			}
			if (string.IsNullOrEmpty(data) == false) {
				languageData.addJSON(data);
			}
		}
	}
} // namespace Daldatra
