/*
 * Stores a flat map from key to text and converts it to and from JSON-like strings, using a
 * hand-written character scanner. Every value is kept as text: scalars without their quotes,
 * nested objects as their re-serialized text, and arrays as bracketed text. Typed getters parse
 * the text on every read, and typed setters format it on every write. The string constructor
 * splits the top-level key/value pairs, recursing into itself for nested objects and into
 * createJsonArray for arrays of objects, and stores each result through setData, setArray or
 * setJSONArray. toString writes the map back out, quoting any value that is not bracketed; setters
 * given an empty key do nothing, and setters given an empty value remove the key.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Daldatra {
public class JSONData {
	/// <summary>
	/// Maps each key to its value text. No value is ever stored as an empty string, because every
	/// setter removes the key instead; toString depends on this when it reads a value's first
	/// character.
	/// </summary>
	private Dictionary<string, string> jsonData;
	
	public JSONData() {
		jsonData = new Dictionary<string, string>();
	}
	
	/// <summary>
	/// Parses a single object. Null, empty, or text not wrapped in braces yields an empty map
	/// rather than an error. Newlines, carriage returns and tabs are removed everywhere first,
	/// including inside quoted strings.
	/// </summary>
	public JSONData(string jsonString) {
		jsonData = new Dictionary<string, string>();
		if (string.IsNullOrEmpty(jsonString)) {
			return;
		}
		jsonString = jsonString.Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty).Trim(' ');
		if (jsonString[0] != '{' || jsonString[jsonString.Length - 1] != '}') {
			return;
		}
		// Only the leading brace is removed. The closing brace stays so that, reached at depth 0,
		// it ends the last value the same way a comma does.
		jsonString = jsonString.TrimStart('{');
		// depth counts the unquoted [ and { seen minus the ] and } seen, and pos marks where the
		// pending key or value starts. hittingKey is true from a key's colon until the comma that
		// ends its value, so any later colon at depth 0 is kept as value text.
		int depth = 0;
		int pos = 0;
		bool hittingQuote = false;
		bool hittingKey = false;
		string key = null;
		for (int i = 0; i < jsonString.Length; i++) {
			// Inside a string, a backslash skips the next character, so an escaped quote does not
			// toggle hittingQuote.
			if (hittingQuote && jsonString[i] == '\\') {
				i++;
			} else if (jsonString[i] == '"') {
				hittingQuote = !hittingQuote;
			} else if (jsonString[i] == '[' || jsonString[i] == '{') {
				if (hittingQuote == false) {
					depth++;
				}
			}
			// Closing brackets are counted only after this test. The bracket that closes a nested
			// value is therefore still at depth 1 and is ignored here. Example: in
			// {"a":{"b":1},"c":2} the value of a is cut at the comma as {"b":1}, and the value of
			// c, 2, is cut at the final brace.
			if (depth == 0 && hittingQuote == false) {
				if (jsonString[i] == ':' && hittingKey == false) {
					key = jsonString.Substring(pos, i - pos).Trim(' ').Trim('"');
					hittingKey = true;
					pos = i + 1;
				} else if (jsonString[i] == ',' || jsonString[i] == ']' || jsonString[i] == '}') {
					string data = jsonString.Substring(pos, i - pos);
					// An empty value, as in {} or after a trailing comma, stores nothing.
					if (data.Length == 0) {
					} else if (data[0] == '{') {
						// A nested object is parsed recursively and stored as its re-serialized
						// text; an object with no keys is dropped.
						JSONData json = new JSONData(data);
						if (json != null && json.length() > 0) {
							setData(key, json.toString());
						}
					} else if (data[0] == '[') {
						// A second character of { marks an array of objects, and [] stores
						// nothing. Any other array has its brackets stripped and is split into
						// elements.
						if (data[1] == '{') {
							setJSONArray(key, createJsonArray(data));
						} else if (data[1] != ']') {
							data = data.Substring(1, data.Length - 2);
							// A quoted list has its outer quotes trimmed and is split on the
							// separator ",", so ["x","y"] gives x and y. An unquoted list such as
							// [1,2] is split on commas, and setArray then quotes each element, so
							// it is stored as ["1","2"].
							if (data[0] == '"') {
								setArray(key, data.Trim('"').Split(new string[]{"\",\""}, StringSplitOptions.RemoveEmptyEntries));
							} else {
								setArray(key, data.Split(','));
							}
						}
					} else {
						// Scalars lose surrounding spaces and quotes, so "abc", 12 and true are
						// stored as abc, 12 and true.
						setData(key, data.Trim(' ').Trim('"'));
					}
					// Only a comma starts the next key.
					if (jsonString[i] == ',') {
						hittingKey = false;
						pos = i + 1;
					}
				}
			}
			
			if (jsonString[i] == ']' || jsonString[i] == '}') {
				if (hittingQuote == false) {
					depth--;
				}
			}
		}
	}
	
	/// <summary>
	/// Turns an array of objects into parsed elements. Returns null for empty or unbracketed input,
	/// and returns an empty array when no element is an object with at least one key. Scalar
	/// elements are never captured, because only a closing } at depth 0 triggers a capture.
	/// </summary>
	private JSONData[] createJsonArray(string jsonString) {
		JSONData[] jsonArray = new JSONData[0];
		
		if (string.IsNullOrEmpty(jsonString)) {
			return null;
		}
		
		jsonString = jsonString.Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty).Trim(' ');
		
		if (jsonString[0] != '[' || jsonString[jsonString.Length - 1] != ']') {
			return null;
		}
		jsonString = jsonString.Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty).Trim(' ');
		jsonString = jsonString.TrimStart('[');
		
		int depth = 0;
		int pos = 0;
		bool hittingQuote = false;
		
		for (int i = 0; i < jsonString.Length; i++) {
			if (hittingQuote && jsonString[i] == '\\') {
				i++;
			} else if (jsonString[i] == '"') {
				hittingQuote = !hittingQuote;
			} else if (jsonString[i] == '[' || jsonString[i] == '{') {
				if (hittingQuote == false) {
					depth++;
				}
			}
			
			// Unlike the object scanner, depth is lowered before the depth-0 test. The } that
			// closes an element therefore brings depth back to 0 and triggers its capture, with
			// the brace included through the +1 length. The array's own closing ] takes depth to
			// -1 and captures nothing.
			if (jsonString[i] == ']' || jsonString[i] == '}') {
				if (hittingQuote == false) {
					depth--;
				}
			}
			
			if (depth == 0 && hittingQuote == false) {
				if (jsonString[i] == ',') {
					pos = i + 1;
				}
				else if (jsonString[i] == ']' || jsonString[i] == '}') {
					string data = jsonString.Substring(pos, i - pos + 1).Trim(' ');
					if (data[0] == '{') {
						JSONData json = new JSONData(data);
						if (json != null && json.length() > 0) {
							// The result grows by one slot for each accepted element.
							Array.Resize(ref jsonArray, jsonArray.Length + 1);
							jsonArray[jsonArray.Length - 1] = json;
						}
					}
				}
			}
		}
		return jsonArray;
	}
	
	/// <summary>
	/// Joins each element's toString with commas inside brackets; an empty input gives [].
	/// </summary>
	private string createJSONString(JSONData[] jsonArray) {
		string data = string.Empty;
		foreach (JSONData json in jsonArray) {
			data += json.toString() + ",";
		}
		data = "[" + data.TrimEnd(',') + "]";
		return data;
	}
	
	public int length() {
		return jsonData.Count;
	}
	
	public ICollection getKeys() {
		return jsonData.Keys;
	}
	
	/// <summary>
	/// Keys are copied into an ArrayList and sorted with its default comparer; the map keeps its
	/// own order.
	/// </summary>
	public ArrayList getSortedKeys() {
		ArrayList sortedKeys = new ArrayList(getKeys());
		sortedKeys.Sort();
		return sortedKeys;
	}
	
	public bool hasKey(string key) {
		return jsonData.ContainsKey(key);
	}
	
	/// <summary>
	/// Keys appear in the dictionary's enumeration order. A value whose first and last characters
	/// are a brace pair or a bracket pair is written raw, and any other value is quoted, so numbers
	/// and booleans come out as strings: setData("n", 5) yields {"n":"5"}. Keys and values are
	/// written as stored, with no escaping.
	/// </summary>
	public string toString() {
		string jsonString = string.Empty;
		foreach (string key in getKeys()) {
			jsonString += "\"" + key + "\":";
			string data = getString(key, string.Empty);
			if ((data[0] == '{' && data[data.Length - 1] == '}') || (data[0] == '[' && data[data.Length - 1] == ']')) {
				jsonString += getString(key, string.Empty) + ",";
			} else {
				jsonString += "\"" + getString(key, string.Empty) + "\",";
			}
		}
		// TrimEnd drops the comma left after the last pair; an empty map yields {}.
		jsonString = "{" + jsonString.TrimEnd(',') + "}";
		
		return jsonString;
	}
	
	public void clear() {
		jsonData.Clear();
	}
	
	public void clearData(string key) {
		if (jsonData.ContainsKey(key)) {
			jsonData.Remove(key);
		}
	}
	
	/// <summary>
	/// Copies every key of data into this map, overwriting existing values; null or empty input
	/// does nothing.
	/// </summary>
	public void addJSON(JSONData data) {
		if (data != null && data.length() > 0) {
			foreach (string key in data.getKeys()) {
				jsonData[key] = data.getString(key, string.Empty);
			}
		}
	}
	
	/// <summary>
	/// Text that parses to no keys, including {}, is logged as an error and merges nothing. Null or
	/// empty text is ignored without a log.
	/// </summary>
	public void addJSON(string stringData) {
		if (!string.IsNullOrEmpty(stringData)) {
			JSONData json = new JSONData(stringData);
			if (json != null && json.length() > 0) {
				foreach (string key in json.getKeys()) {
					jsonData[key] = json.getString(key, string.Empty);
				}
			} else {
				Debug.LogError("Parse Error: " + stringData);
			}
		}
	}
	
	public void setJSON(string key, JSONData data) {
		if (string.IsNullOrEmpty(key)) {
			return;
		}
		// An object that is null or has no keys removes the key rather than storing {}.
		if (data == null || data.length() == 0) {
			clearData(key);
		} else {
			jsonData[key] = data.toString();
		}
	}
	
	public void setJSON(string key, string jsonString) {
		if (string.IsNullOrEmpty(key)) {
			return;
		}
		if (string.IsNullOrEmpty(jsonString)) {
			clearData(key);
		} else {
			// The text is parsed and re-serialized, so input that yields no keys is stored as {}.
			jsonData[key] = new JSONData(jsonString).toString();
		}
	}
	
	public void setJSONArray(string key, JSONData[] data) {
		if (string.IsNullOrEmpty(key)) {
			return;
		}
		if (data == null || data.Length == 0) {
			clearData(key);
		} else {
			string jsonString = createJSONString(data);
			if (jsonString == "[]") {
				clearData(key);
			} else {
				jsonData[key] = jsonString;
			}
		}
	}
	
	/// <summary>
	/// Parses the stored text on every call, so edits to the returned object do not write back to
	/// this map. A missing key, or a value that parses to no keys, gives null.
	/// </summary>
	public JSONData getJSON(string key) {
		if (string.IsNullOrEmpty(key)) {
			return null;
		}
		string jsonString;
		if (jsonData.TryGetValue(key, out jsonString)) {
			JSONData json = new JSONData(jsonString);
			if (json != null && json.length() > 0) {
				return json;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns null for a missing key or for a value holding no object elements; in the latter case
	/// the key is also removed from this map.
	/// </summary>
	public JSONData[] getJSONArray(string key) {
		if (string.IsNullOrEmpty(key)) {
			return null;
		}
		string jsonString;
		if (jsonData.TryGetValue(key, out jsonString)) {
			if (string.IsNullOrEmpty(jsonString)) {
				clearData(key);
			} else {
				JSONData[] jsonArray = createJsonArray(jsonString);
				if (jsonArray == null || jsonArray.Length == 0) {
					clearData(key);
				} else {
					return jsonArray;
				}
			}
		}
		return null;
	}
	
	public void setData(string key, string data) {
		if (string.IsNullOrEmpty(key)) {
			return;
		}
		if (string.IsNullOrEmpty(data)) {
			clearData(key);
		} else {
			jsonData[key] = data;
		}
	}
	
	/// <summary>
	/// Convert.ToString writes True or False, which getBool reads back.
	/// </summary>
	public void setData(string key, bool data) {
		setData(key, Convert.ToString(data));
	}
	
	/// <summary>
	/// Integer setters format with Convert's default culture handling, while the decimal, double
	/// and float setters use the invariant culture, so 1.5 is always written with a dot.
	/// </summary>
	public void setData(string key, int data) {
		setData(key, Convert.ToString(data));
	}
	
	public void setData(string key, uint data) {
		setData(key, Convert.ToString(data));
	}
	
	public void setData(string key, short data) {
		setData(key, Convert.ToString(data));
	}
	
	public void setData(string key, ushort data) {
		setData(key, Convert.ToString(data));
	}
	
	public void setData(string key, long data) {
		setData(key, Convert.ToString(data));
	}
	
	public void setData(string key, ulong data) {
		setData(key, Convert.ToString(data));
	}
	
	public void setData(string key, decimal data) {
		setData(key, Convert.ToString(data, CultureInfo.InvariantCulture));
	}
	
	public void setData(string key, double data) {
		setData(key, Convert.ToString(data, CultureInfo.InvariantCulture));
	}
	
	public void setData(string key, float data) {
		setData(key, Convert.ToString(data, CultureInfo.InvariantCulture));
	}
	
	/// <summary>
	/// Returns the stored text as is; for nested objects and arrays this is their JSON text.
	/// </summary>
	public string getString(string key, string defaultValue = "") {
		if (string.IsNullOrEmpty(key)) {
			return defaultValue;
		}
		string data;
		if (jsonData.TryGetValue(key, out data)) {
			return data;
		}
		return defaultValue;
	}
	
	/// <summary>
	/// Convert.ToBoolean accepts True or False in any letter case. A missing key yields an empty
	/// string, which fails to convert, so the default is returned.
	/// </summary>
	public bool getBool(string key, bool defaultValue = false) {
		string data = getString(key, string.Empty);
		try {
			return Convert.ToBoolean(data);
		} catch {
			return defaultValue;
		}
	}
	
	/// <summary>
	/// A missing key, non-numeric text, or an out-of-range value all throw inside Convert and
	/// return defaultValue. For example, 3000000000 gives the default for getInt but parses for
	/// getUint and getLong.
	/// </summary>
	public int getInt(string key, int defaultValue = 0) {
		string data = getString(key, string.Empty);
		try {
			return Convert.ToInt32(data);
		} catch {
			return defaultValue;
		}
	}
	
	public uint getUint(string key, uint defaultValue = 0) {
		string data = getString(key, string.Empty);
		try {
			return Convert.ToUInt32(data);
		} catch {
			return defaultValue;
		}
	}
	
	public short getShort(string key, short defaultValue = 0) {
		string data = getString(key, string.Empty);
		try {
			return Convert.ToInt16(data);
		} catch {
			return defaultValue;
		}
	}
	
	public ushort getUshort(string key, ushort defaultValue = 0) {
		string data = getString(key, string.Empty);
		try {
			return Convert.ToUInt16(data);
		} catch {
			return defaultValue;
		}
	}
	
	public long getLong(string key, long defaultValue = 0) {
		string data = getString(key, string.Empty);
		try {
			return Convert.ToInt64(data);
		} catch {
			return defaultValue;
		}
	}
	
	public ulong getUlong(string key, ulong defaultValue = 0) {
		string data = getString(key, string.Empty);
		try {
			return Convert.ToUInt64(data);
		} catch {
			return defaultValue;
		}
	}
	
	/// <summary>
	/// Parsed with the invariant culture to match the setters, so 1.5 reads back as 1.5 under any
	/// locale.
	/// </summary>
	public decimal getDecimal(string key, decimal defaultValue = 0) {
		string data = getString(key, string.Empty);
		try {
			return Convert.ToDecimal(data, CultureInfo.InvariantCulture);
		} catch {
			return defaultValue;
		}
	}
	
	public double getDouble(string key, double defaultValue = 0) {
		string data = getString(key, string.Empty);
		try {
			return Convert.ToDouble(data, CultureInfo.InvariantCulture);
		} catch {
			return defaultValue;
		}
	}
	
	public float getFloat(string key, float defaultValue = 0) {
		string data = getString(key, string.Empty);
		try {
			return Convert.ToSingle(data, CultureInfo.InvariantCulture);
		} catch {
			return defaultValue;
		}
	}
	
	
	/// <summary>
	/// Puts each element in quotes, joins them with commas and wraps them in brackets, so a and b
	/// become ["a","b"]. Null or empty arrays remove the key.
	/// </summary>
	public void setArray(string key, string[] arrayData) {
		if (string.IsNullOrEmpty(key)) {
			return;
		}
		if (arrayData == null || arrayData.Length == 0) {
			clearData(key);
		} else {
			string data = string.Empty;
			foreach (string tempData in arrayData) {
				data += "\"" + tempData + "\",";
			}
			data = "[" + data.TrimEnd(',') + "]";
			setData(key, data);
		}
	}
	
	public void setArray(string key, bool[] arrayData) {
		// Each typed overload converts its elements to text first; the decimal, double and float
		// overloads use the invariant culture.
		setArray(key, Array.ConvertAll<bool, string>(arrayData, delegate(bool data) {return data.ToString();}));
	}
	
	public void setArray(string key, int[] arrayData) {
		setArray(key, Array.ConvertAll<int, string>(arrayData, delegate(int data) {return data.ToString();}));
	}
	
	public void setArray(string key, uint[] arrayData) {
		setArray(key, Array.ConvertAll<uint, string>(arrayData, delegate(uint data) {return data.ToString();}));
	}
	
	public void setArray(string key, short[] arrayData) {
		setArray(key, Array.ConvertAll<short, string>(arrayData, delegate(short data) {return data.ToString();}));
	}
	
	public void setArray(string key, ushort[] arrayData) {
		setArray(key, Array.ConvertAll<ushort, string>(arrayData, delegate(ushort data) {return data.ToString();}));
	}
	
	public void setArray(string key, long[] arrayData) {
		setArray(key, Array.ConvertAll<long, string>(arrayData, delegate(long data) {return data.ToString();}));
	}
	
	public void setArray(string key, ulong[] arrayData) {
		setArray(key, Array.ConvertAll<ulong, string>(arrayData, delegate(ulong data) {return data.ToString();}));
	}
	
	public void setArray(string key, decimal[] arrayData) {
		setArray(key, Array.ConvertAll<decimal, string>(arrayData, delegate(decimal data) {return data.ToString(CultureInfo.InvariantCulture);}));
	}
	
	public void setArray(string key, double[] arrayData) {
		setArray(key, Array.ConvertAll<double, string>(arrayData, delegate(double data) {return data.ToString(CultureInfo.InvariantCulture);}));
	}
	
	public void setArray(string key, float[] arrayData) {
		setArray(key, Array.ConvertAll<float, string>(arrayData, delegate(float data) {return data.ToString(CultureInfo.InvariantCulture);}));
	}
	
	/// <summary>
	/// Returns null unless the stored value is bracketed. The brackets are trimmed, the rest is
	/// split on every comma, and each piece loses its surrounding quotes, so ["1","2"] gives 1 and
	/// 2, while [] gives one empty string.
	/// </summary>
	public string[] getArrayString(string key) {
		if (string.IsNullOrEmpty(key)) {
			return null;
		}
		string data = getString(key, string.Empty);
		if (data.Length == 0 || data[0] != '[' || data[data.Length-1] != ']') {
			return null;
		}
		string[] dataArray = data.TrimStart('[').TrimEnd(']').Split(',');
		List<string> temp = new List<string>();
		foreach (string tempData in dataArray) {
			temp.Add(tempData.Trim('"'));
		}
		if (temp.Count == 0) {
			return null;
		}
		return temp.ToArray();
	}
	
	/// <summary>
	/// Typed array getters parse each element with the type's Parse method. A missing key makes
	/// ConvertAll throw on the null array, and that case, like any single element that fails to
	/// parse, returns null for the whole array.
	/// </summary>
	public bool[] getArrayBool(string key) {
		string[] data = getArrayString(key);
		try {
			return Array.ConvertAll<string, bool>(data, delegate(string tempData) {return bool.Parse(tempData);});
		} catch {
			return null;
		}
	}
	
	public int[] getArrayInt(string key) {
		string[] data = getArrayString(key);
		try {
			return Array.ConvertAll<string, int>(data, delegate(string tempData) {return int.Parse(tempData);});
		} catch {
			return null;
		}
	}
	
	public uint[] getArrayUint(string key) {
		string[] data = getArrayString(key);
		try {
			return Array.ConvertAll<string, uint>(data, delegate(string tempData) {return uint.Parse(tempData);});
		} catch {
			return null;
		}
	}
	
	public short[] getArrayShort(string key) {
		string[] data = getArrayString(key);
		try {
			return Array.ConvertAll<string, short>(data, delegate(string tempData) {return short.Parse(tempData);});
		} catch {
			return null;
		}
	}
	
	public ushort[] getArrayUshort(string key) {
		string[] data = getArrayString(key);
		try {
			return Array.ConvertAll<string, ushort>(data, delegate(string tempData) {return ushort.Parse(tempData);});
		} catch {
			return null;
		}
	}
	
	public long[] getArrayLong(string key) {
		string[] data = getArrayString(key);
		try {
			return Array.ConvertAll<string, long>(data, delegate(string tempData) {return long.Parse(tempData);});
		} catch {
			return null;
		}
	}
	
	public ulong[] getArrayUlong(string key) {
		string[] data = getArrayString(key);
		try {
			return Array.ConvertAll<string, ulong>(data, delegate(string tempData) {return ulong.Parse(tempData);});
		} catch {
			return null;
		}
	}
	
	public decimal[] getArrayDecimal(string key) {
		string[] data = getArrayString(key);
		try {
			return Array.ConvertAll<string, decimal>(data, delegate(string tempData) {return decimal.Parse(tempData, CultureInfo.InvariantCulture);});
		} catch {
			return null;
		}
	}
	
	public double[] getArrayDouble(string key) {
		string[] data = getArrayString(key);
		try {
			return Array.ConvertAll<string, double>(data, delegate(string tempData) {return double.Parse(tempData, CultureInfo.InvariantCulture);});
		} catch {
			return null;
		}
	}
	
	public float[] getArrayFloat(string key) {
		string[] data = getArrayString(key);
		try {
			return Array.ConvertAll<string, float>(data, delegate(string tempData) {return float.Parse(tempData, CultureInfo.InvariantCulture);});
		} catch {
			return null;
		}
	}
}
} // namespace Daldatra
