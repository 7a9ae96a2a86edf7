/*
 * Acts as the single settings source: it loads the settings JSON through FetchService, keeps the
 * parsed object, raises SettingsChangedEvent after each parse and exposes typed lookups by key
 * path.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

public class FetchSettings : FetchService {
	public delegate void SettingsChangedDelegate();
	/// <summary>
	/// Starts as an empty delegate so it can be invoked when there are no subscribers.
	/// </summary>
	public static SettingsChangedDelegate SettingsChangedEvent = delegate {};
	
	protected override string BaseKeyString(){
		return "FetchSettings";
	}
	
	protected override string RemoteFile(){
		return "settings.txt";
	}
	
	protected override string ResourcesPath(){
		return "JSON/settings";
	}
	
	protected override string LocalCacheFile(){
		return "settings.txt";
	}
	
	Dictionary<string, object> downloadedJson = null;
	
	private static FetchSettings myInstance;
	public static FetchSettings GetInstance {
		get { return myInstance; }
	}
	
	/// <summary>
	/// Later copies destroy themselves before base.Awake, so only the first instance parses and
	/// becomes GetInstance.
	/// </summary>
	protected override void Awake(){
		if (myInstance != null) {
  			Destroy(this.gameObject);
  				return;
		} else {
    		myInstance = this;   
		}
		DontDestroyOnLoad(gameObject);
		base.Awake();
	}
	
	protected override void Parse(string contents) {
		// If the text does not deserialize to a JSON object, the field becomes null and every
		// getter returns its default.
		downloadedJson = Json.Deserialize(contents) as Dictionary<string, object>;
		
		SettingsChangedEvent();
	}
	/// <summary>
	/// Walks nested objects one key per level; a missing key or a non-object midway returns
	/// defaultValue. Numbers arrive as Int64 or double and are converted for numeric T, so
	/// GetSetting(-1, "FileVersions", "FetchSettings") turns a JSON 3 into the int 3.
	/// </summary>
	public T GetSetting<T>(T defaultValue, params string[] keyPath ){
		
		
		if(downloadedJson == null || keyPath == null || keyPath.Length == 0) return defaultValue;
		bool tIsNumeric = NumberConverter.IsNumeric(typeof(T));
		Dictionary<string, object> dict = downloadedJson;
		for(int i = 0; i < keyPath.Length; i++) {
			object obj;
			if(!dict.TryGetValue(keyPath[i], out obj)){
				return defaultValue;
			}
			else if(i == keyPath.Length - 1){
				// Last one
				if(obj is T) return (T)obj;
				else if(tIsNumeric){
					if(obj is Int64 || obj is double){
						object ret = NumberConverter.Convert(obj, typeof(T));
						if(ret != null) return (T)ret;
					}
				}
			}else if(obj is Dictionary<string, object>) {
				dict = (Dictionary<string, object>)obj;
			}
			else return defaultValue;
		}
		
		return defaultValue;
	}
	
	/// <summary>
	/// All or nothing: if any value cannot become T, including a JSON null, the whole default is
	/// returned.
	/// </summary>
	public Dictionary<string, T> GetDictionarySetting<T>(Dictionary<string, T> defaultValue, params string[] keyPath ){
		Dictionary<string, object> d = GetSetting<Dictionary<string, object>>(null, keyPath);
		if(d == null) return defaultValue;
		bool tIsNumeric = NumberConverter.IsNumeric(typeof(T));
		Dictionary<string, T> ret = new Dictionary<string, T>(d.Count);
		foreach(KeyValuePair<string, object> entry in d){
			object obj = entry.Value;
			object parsed = null;
			if(obj is T) parsed = obj;
			else if(tIsNumeric){
				if(obj is Int64 || obj is double){
					object n = NumberConverter.Convert(obj, typeof(T));
					if(n != null) parsed = (T)n;
				}
			}
			if(parsed != null) ret.Add(entry.Key, (T)parsed);
			else return defaultValue;
		}
		return ret;
	}
	
	/// <summary>
	/// Uses the same all-or-nothing conversion as GetDictionarySetting, applied to a JSON array.
	/// </summary>
	public List<T> GetListSetting<T>(List<T> defaultValue, params string[] keyPath ){
		List<object> d = GetSetting<List<object>>(null, keyPath);
		if(d == null) return defaultValue;
		bool tIsNumeric = NumberConverter.IsNumeric(typeof(T));
		List<T> ret = new List<T>(d.Count);
		foreach(object obj in d){
			object parsed = null;
			if(obj is T) parsed = obj;
			else if(tIsNumeric){
				if(obj is Int64 || obj is double){
					object n = NumberConverter.Convert(obj, typeof(T));
					if(n != null) parsed = (T)n;
				}
			}
			if(parsed != null) ret.Add((T)parsed);
			else return defaultValue;
		}
		return ret;
	}
}
