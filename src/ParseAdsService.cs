/*
 * Holds the downloaded ad settings as a parsed JSON tree and answers typed lookups by key path.
 * Whenever a key is missing or a value cannot be made into the requested type, the lookup falls
 * back to the caller's default. Parse replaces the tree and then fires SettingsChangedEvent, so
 * listeners read fresh values. Only the first instance survives, and it is reachable through
 * GetInstance.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System;

public class ParseAdsService : FetchAdsService {

	public delegate void SettingsChangedDelegate();
	/// <summary>
	/// Occurs when settings downloaded & updated.
	/// </summary>
	public static SettingsChangedDelegate SettingsChangedEvent = delegate {};

	/// <summary>
	/// Null until Parse runs, and also null when the contents are not a JSON object; every lookup
	/// then returns its default.
	/// </summary>
	private Dictionary<string, object> downloadedJson;

	protected override string BaseKeyString() {
		return "ParseAdsService";
	}

	protected override string ResourcesPath() {
		return "settings";
	}

	protected override string LocalCacheFile() {
		return "telmeTra.txt";
	}

	static private ParseAdsService myInstance;
	public static ParseAdsService GetInstance {
		get { return myInstance; }
	}

	protected override void Awake() {
		// A second instance destroys its own object and returns before base.Awake, so the base
		// setup runs only for the kept instance.
		if(myInstance != null) {
			Destroy(gameObject);
			return;
		}
		myInstance = this;
		DontDestroyOnLoad(gameObject);

		base.Awake();
	}

	protected override void Parse(string contents) {
		downloadedJson = MiniJSON.Json.Deserialize(contents) as Dictionary<string, object>;
		Debug.Log(MiniJSON.Json.Serialize(downloadedJson));
		SettingsChangedEvent();
	}

	/// <summary>
	/// Walks keyPath through nested objects. For example, with {"ads":{"interval":30}},
	/// GetSetting(5, "ads", "interval") finds the long 30 and converts it to the int 30. A missing
	/// key, a non-object partway along the path, or a value that will not convert returns 5.
	/// </summary>
	public T GetSetting<T>(T defaultValue, params string[] keyPath) {
		if (downloadedJson == null || keyPath == null || keyPath.Length == 0) {
			return defaultValue;
		}
		bool isNumeric =NumberConverter.IsNumeric(typeof(T));

		Dictionary<string, object> d = downloadedJson;
		for (int i = 0; i < keyPath.Length; i++) {
			object o;
			if (!d.TryGetValue(keyPath[i], out o)) {
				return defaultValue;
			}
			if (i == keyPath.Length - 1) {
				if (o is T) {
					return (T)o;
				} else if (isNumeric) {
					// Try to convert the number to the appropriate type (aka parse). MiniJSON
					// will always convert JSON numbers to int64 or double.
					if (o is long || o is double) {
						object result = NumberConverter.Convert(o, typeof(T));
						if (result != null) {
							return (T)result;
						}
					}
				}
			} else if (o is Dictionary<string, object>) {
				d = o as Dictionary<string, object>;
			} else {
				return defaultValue;
			}
		}
		// Reached when the last value is neither a T nor a number that converts.
		return defaultValue;
	}

	public Dictionary<string, T> GetDictionarySetting<T>(Dictionary<string, T> defaultValue, params string[] keyPath) {
		Dictionary<string, object> d = GetSetting<Dictionary<string, object>>(null, keyPath);
		if (d == null)
			return defaultValue;
		
		bool isNumeric =NumberConverter.IsNumeric(typeof(T));

		Dictionary<string, T> result = new Dictionary<string, T>(d.Count);
		// All-or-nothing: if any single value is null or fails to convert, the whole default is
		// returned rather than a partial dictionary.
		foreach (KeyValuePair<string, object> kvp in d) {
			object o = kvp.Value;
			object value = null;
			if (o is T) {
				value = o;
			} else if (isNumeric) {
				// Try to convert the number to the appropriate type (aka parse). MiniJSON
				// will always convert JSON numbers to int64 or double.
				if (o is long || o is double) {
					object convResult = NumberConverter.Convert(o, typeof(T));
					if (convResult != null) {
						value = (T)convResult;
					}
				}
			}
			if (value != null) {
				result.Add(kvp.Key, (T)value);
			} else {
				return defaultValue;
			}
		}

		return result;
	}

	public List<T> GetListSetting<T>(List<T> defaultValue, params string[] keyPath) {
		// Follows the same all-or-nothing rule; for example, [1, 2, 300] read as List<byte>
		// returns the default because 300 does not fit.
		List<object> l = GetSetting<List<object>>(null, keyPath);
		if (l == null) {
			return defaultValue;
		}

		bool isNumeric = NumberConverter.IsNumeric(typeof(T));

		List<T> result = new List<T>(l.Count);
		foreach (object o in l) {
			object value = null;
			if (o is T) {
				value = o;
			} else if (isNumeric) {
				// Try to convert the number to the appropriate type (aka parse). MiniJSON
				// will always convert JSON numbers to int64 or double.
				if (o is long || o is double) {
					object convResult = NumberConverter.Convert(o, typeof(T));
					if (convResult != null) {
						value = (T)convResult;
					}
				}
			}
			if (value != null) {
				result.Add((T)value);
			} else {
				return defaultValue;
			}
		}

		return result;
	}
}
