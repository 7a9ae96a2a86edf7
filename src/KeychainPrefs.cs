/*
 * Stores key-value prefs twice: each setter writes the value into PlayerPrefs under its own key
 * and into an in-memory dictionary. Save serializes that dictionary as BSON, Base64-encodes it and
 * stores it under one PlayerPrefs key. The dictionary loads lazily from that key on first access,
 * and getters prefer a cached value of the right type before falling back to PlayerPrefs. A dirty
 * flag makes Save rebuild the blob only after a change, stamp the session time and hand the raw
 * BSON to CloudSaveManager.SaveGame. WriteFromCloud goes the other way, replacing the dictionary
 * with downloaded BSON and mirroring it into PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

public static class KeychainPrefs {
	private const string SERIALIZED_KEY = "DATA";
	private static bool _isSerializerDirty = false;
	private static Dictionary<string, object> _cache;
	private static bool _canInteruptCloud = true;
	
	/// <summary>
	/// Missing or unreadable stored data yields an empty dictionary: a null string makes the Base64
	/// decode throw, deserialize returns null, and the fallback below applies.
	/// </summary>
	private static Dictionary<string, object> SerializedData {
		get {
			if (_cache == null) {
				string payload = PlayerPrefs.GetString(SERIALIZED_KEY, null);
				_cache = deserialize(payload);
				if (_cache == null) {
					_cache = new Dictionary<string, object>();
				}
			}
			return _cache;
		}
	}

	public static void DeleteAll() {
		_isSerializerDirty = true;
		SerializedData.Clear();
		PlayerPrefs.DeleteAll();
	}
	
	public static void DeleteKey(string key) {
		_isSerializerDirty = true;
		SerializedData.Remove(key);
		PlayerPrefs.DeleteKey(key);
	}
	
	public static float GetFloat(string key) {
		return GetFloat(key, 0.0f);
	}
	
	public static float GetFloat(string key, float defaultValue) {
		// A cached value of another type falls through to PlayerPrefs, which WriteFromCloud fills
		// with converted copies.
		if (SerializedData.ContainsKey(key) && SerializedData[key] is float) {
			return (float)SerializedData[key];
		}
		return PlayerPrefs.GetFloat(key, defaultValue);
	}
	
	public static int GetInt(string key) {
		return GetInt(key, 0);
	}
	
	public static int GetInt(string key, int defaultValue) {
		// JSON.NET's low level parser - for whatever reason - thinks that our 19bit ints are Int64
		// this is the desired behavior anyway, as we are caching values from PlayerPrefs
		if (SerializedData.ContainsKey(key)) {
			if (SerializedData[key] is int) {
				return (int)SerializedData[key];
			}
			if (SerializedData[key] is long) {
				// Cached longs above int.MaxValue are capped, so 3000000000 reads as 2147483647.
				if ((long)SerializedData[key] > int.MaxValue) { return int.MaxValue; }
				return Convert.ToInt32(SerializedData[key]);
			}
		}
		return PlayerPrefs.GetInt(key, defaultValue);
	}
	
	public static string GetString(string key) {
		return GetString(key, string.Empty);
	}
	
	public static string GetString(string key, string defaultValue) {
		if (SerializedData.ContainsKey(key) && SerializedData[key] is string) {
			return (string)SerializedData[key];
		}
		return PlayerPrefs.GetString(key, defaultValue);
	}
	
	public static bool HasKey(string key) {
		bool inCache = false;
		inCache = SerializedData.ContainsKey(key);
		if (!inCache) {
			return PlayerPrefs.HasKey(key);
		}
		return inCache;
	}
	
	/// <summary>
	/// Public saves always include the cloud step; fromPause is passed on unchanged.
	/// </summary>
	public static void Save(bool fromPause = false) {
		Save(true, fromPause);
	}
	
	/// <summary>
	/// With no change since the last save, only PlayerPrefs.Save runs. Otherwise totalSessionTime
	/// is refreshed first so the blob and the cloud play time agree. The blob is written only when
	/// serialization produced bytes, and the dirty flag clears before the cloud call.
	/// </summary>
	private static void Save(bool includeCloud, bool fromPause) {
		if (_isSerializerDirty) {
			if (StatsTracking.GetInstance != null) {
				SetFloat("totalSessionTime", StatsTracking.GetInstance.CurrentTotalRunningTime);
			}
			byte[] unsavedBytes = getCachedBytes();
			string payload = serialize(unsavedBytes);
			if (payload != null && payload.Length > 0) {
				PlayerPrefs.SetString(SERIALIZED_KEY, payload);
			}
			PlayerPrefs.Save();
			_isSerializerDirty = false;
			if (includeCloud) {
				// Receives the raw BSON bytes, not the Base64 text, with the session time
				// converted from seconds to a TimeSpan.
				CloudSaveManager.SaveGame(unsavedBytes, TimeSpan.FromSeconds(GetFloat("totalSessionTime", 0)), fromPause);
			}
		}
		PlayerPrefs.Save();
	}
	
	public static void SetFloat(string key, float value) {
		SerializedData[key] = value;
		_isSerializerDirty = true;
		PlayerPrefs.SetFloat(key, value);
	}
	
	public static void SetInt(string key, int value) {
		SerializedData[key] = value;
		_isSerializerDirty = true;
		PlayerPrefs.SetInt(key, value);
	}
	
	public static void SetString(string key, string value) {
		SerializedData[key] = value;
		_isSerializerDirty = true;
		PlayerPrefs.SetString(key, value);
	}

	/// <summary>
	/// Empty or unreadable data changes nothing. Otherwise the downloaded dictionary replaces the
	/// cache wholesale and each entry is copied into PlayerPrefs. Longs and doubles are clamped to
	/// the int and float ranges, and values of any other type stay only in the cache. Save(true)
	/// resolves to the public overload with fromPause true, so the result is also sent on to the
	/// cloud at once.
	/// </summary>
	public static void WriteFromCloud(byte[] rawData) {
		Dictionary<string, object> rawDict = deserialize(rawData);
		if (rawDict != null && rawDict.Count > 0) {
			trace("WriteFromCloud", "Writing");
			_cache = rawDict;
			_isSerializerDirty = true;
			foreach (string key in _cache.Keys) {
				object obj = _cache[key];
				if (obj is int) {
					PlayerPrefs.SetInt(key, (int)obj);
				} else if (obj is long) {
					if ((long)obj > int.MaxValue) {
						PlayerPrefs.SetInt(key, int.MaxValue);
					} else if ((long)obj < int.MinValue) {
						PlayerPrefs.SetInt(key, int.MinValue);
					} else {
						PlayerPrefs.SetInt(key, Convert.ToInt32(obj));
					}
				} else if (obj is float) {
					PlayerPrefs.SetFloat(key, (float)obj);
				} else if (obj is double) {
					double dblVal = (double)obj;
					if (dblVal > float.MaxValue) {
						PlayerPrefs.SetFloat(key, float.MaxValue);
					} else if (dblVal < float.MinValue) {
						PlayerPrefs.SetFloat(key, float.MinValue);
					} else {
						PlayerPrefs.SetFloat(key, Convert.ToSingle(dblVal));
					}
				} else if (obj is string) {
					PlayerPrefs.SetString(key, (string)obj);
				}
			}
			Save(true);
		} else {
			trace("WriteFromCloud", "Null Or Empty", true);
		}
	}

	static string serialize(byte[] bytes) {
		if (bytes != null) {
			string payload = Convert.ToBase64String(bytes);
			return payload;
		}
		return null;
	}
	
	/// <summary>
	/// Serialization failures return null, which Save treats as nothing to store.
	/// </summary>
	static byte[] getCachedBytes() {
		try {
			using (MemoryStream ms = new MemoryStream()) {
				using (BsonWriter writer = new BsonWriter(ms)) {
					JsonSerializer serializer = new JsonSerializer();
					serializer.Serialize(writer, SerializedData);
				}
				byte[] bytes = ms.ToArray();
				return bytes;
			}
		} catch (Exception) {
			// we couldn't serialize or decode or whatevs
		}
		return null;
	}
	
	static Dictionary<string, object> deserialize(string str) {
		try {
			byte[] bytes = Convert.FromBase64String(str);
			return deserialize(bytes);
		} catch (Exception) {
			// we couldn't serialize or decode or whatevs
		}
		return null;
	}

	/// <summary>
	/// Returns null when the bytes do not deserialize as a BSON document into a string-keyed
	/// dictionary.
	/// </summary>
	static Dictionary<string, object> deserialize(byte[] bytes) {
		try {
			using (MemoryStream ms = new MemoryStream(bytes)) {
				ms.Seek(0, SeekOrigin.Begin);
				using (BsonReader reader = new BsonReader(ms)) {
					JsonSerializer serializer = new JsonSerializer();
					Dictionary<string, object> myDeserializedObjList =
						serializer.Deserialize<Dictionary<string, object>>(reader);
					return myDeserializedObjList;
				}
			}
		} catch (Exception) {
			// we couldn't serialize or decode or whatevs
		}
		return null;
	}

	// this helps debug should a failure happen with either auth or the game save
	static void trace(string category, string status, bool isError = false) {
		string msg = "[GSM]::[" + category + "]==" + status;
		if (isError) {
			GooglePlayGames.OurUtils.Logger.e(msg);
		} else {
			GooglePlayGames.OurUtils.Logger.d(msg);
		}
	}
}
