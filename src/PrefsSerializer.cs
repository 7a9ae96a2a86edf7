using System.Collections.Generic;
using System.IO;
using System;
using System.Xml.Serialization;
using UnityEngine;

public static class PrefsSerializer
{
    static bool verbose = false;

    static bool prefsLoaded = false;
    static Dictionary<string, object> prefsDic = null;
    static string prefsPath = Application.persistentDataPath + "/prefs.txt";

    /// <summary>
    /// Save the persisted key/values to disk.
    /// </summary>
    public static void Save()
    {
        if (verbose)
        {
            Debug.LogError("Saving prefs to " + prefsPath);
        }

        if (prefsDic == null)
        {
            ReadPrefs();
        }

        using (Stream stream = GetFileStream(prefsPath))
        {
            SerializePrefs(prefsDic, stream);
        }
    }

    /// <summary>
    /// Read the disk data into memory, called from first access.
    /// </summary>
    public static void ReadPrefs()
    {
        if (!File.Exists(prefsPath))
        {
            if (verbose)
            {
                Debug.LogError("prefs file doesn't exist, create at " + prefsPath);
            }

            File.Create(prefsPath).Dispose();
            prefsDic = new Dictionary<string, object>();
        }
        else
        {
            if (verbose)
            {
                Debug.LogError("prefs file does exist, read it ");
            }

            using (Stream stream = GetFileStream(prefsPath))
            {
                prefsDic = DeserializePrefs(stream);
            }
        }
    }

    /// <summary>
    /// Gets the file stream, and creates the file if it doesn't exist.
    /// </summary>
    static Stream GetFileStream(string path)
    {
        if (!File.Exists(path))
        {
            if (verbose)
            {
                Debug.LogError("prefs file does not exist, create it");
            }

            File.Create(path).Dispose();
        }

        if (File.Exists(path))
        {
            if (verbose)
            {
                Debug.LogError("prefs file does exist, get and return the stream");
            }

            Stream stream = new FileStream(path, FileMode.OpenOrCreate);
            return stream;
        }

        if (verbose)
        {
            Debug.LogError("Error creating or reading prefs file");
        }

        return null;
    }

    /// <summary>
    /// Stream serializer, writes out my core data in a stable way.
    /// </summary>
    static void SerializePrefs(Dictionary<string, object> dictionary, Stream stream)
    {
        BinaryWriter bw = new BinaryWriter(stream);

        if (verbose)
        {
            Debug.LogError("SerializePrefs - serializing this many pairs: " + dictionary.Count);
        }

        bw.Write(dictionary.Count);

        foreach (var pair in dictionary)
        {
            //based on type, write key with type, then key
            if (pair.Value is int)
            {
                bw.Write("i" + pair.Key);
                bw.Write((int)pair.Value);
            }
            else if (pair.Value is string)
            {
                bw.Write("s" + pair.Key);
                bw.Write((string)pair.Value);
            }
            else if (pair.Value is float)
            {
                bw.Write("f" + pair.Key);
                bw.Write((float)pair.Value);
            }
        }
        bw.Flush();
    }

    /// <summary>
    /// Stream deserializer, reads in my core data in a stable way.
    /// </summary>
    static Dictionary<string, object> DeserializePrefs(Stream stream)
    {
        BinaryReader br = new BinaryReader(stream);

        if (br.PeekChar() == -1)
        {
            if (verbose)
            {
                Debug.LogError("DeserializePrefs - prefs file was empty, probably new");
            }

            return new Dictionary<string, object>();
        }

        int pairs = br.ReadInt32();
        if (verbose)
        {
            Debug.LogError("DeserializePrefs - deserializing this many pairs: " + pairs);
        }

        Dictionary<string, object> dictionary = new Dictionary<string, object>(pairs);

        for (int i = 0; i < pairs; i++)
        {
            string key = br.ReadString();

            if (verbose)
            {
                Debug.LogError("DeserializePrefs - deserializing key: " + key);
            }

            if (key.StartsWith("i"))
            {
                int val = br.ReadInt32();
                dictionary.Add(key.Substring(1), val);
            }
            else if (key.StartsWith("s"))
            {
                string val = br.ReadString();
                dictionary.Add(key.Substring(1), val);
            }
            else if (key.StartsWith("f"))
            {
                float val = br.ReadSingle();
                dictionary.Add(key.Substring(1), val);
            }
        }
        return dictionary;
    }

    /// <summary>
    /// Delete all.
    /// </summary>
    public static void DeleteAll()
    {
        if (prefsDic == null)
        {
            ReadPrefs();
        }

        prefsDic.Clear();
    }

    /// <summary>
    /// Delete the key
    /// </summary>
    /// <param name="key">Key.</param>
    public static void DeleteKey(string key)
    {
        if (prefsDic == null)
        {
            ReadPrefs();
        }

        if (prefsDic.ContainsKey(key))
        {
            prefsDic.Remove(key);
        }
    }

    /// <summary>
    /// Sets the string.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="val">Value.</param>
    public static void SetString(string key, string val)
    {
        if (prefsDic == null)
        {
            ReadPrefs();
        }

        if (prefsDic.ContainsKey(key))
        {
            prefsDic[key] = val;
        }
        else
        {
            prefsDic.Add(key, val);
        }
    }

    /// <summary>
    /// Gets the string, or returns the default
    /// </summary>
    /// <returns>The string.</returns>
    /// <param name="key">Key.</param>
    /// <param name="def">Def.</param>
    public static string GetString(string key, string def = "")
    {
        if (prefsDic == null)
        {
            ReadPrefs();
        }

        if (prefsDic.ContainsKey(key))
        {
            return (string)prefsDic[key];
        }
        return def;
    }

    /// <summary>
    /// Sets the int.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="val">Value.</param>
    public static void SetInt(string key, int val)
    {
        if (prefsDic == null)
        {
            ReadPrefs();
        }

        if (prefsDic.ContainsKey(key))
        {
            prefsDic[key] = val;
        }
        else
        {
            prefsDic.Add(key, val);
        }
    }

    /// <summary>
    /// Gets the int, or returns the default.
    /// </summary>
    /// <returns>The int.</returns>
    /// <param name="key">Key.</param>
    /// <param name="def">Def.</param>
    public static int GetInt(string key, int def = 0)
    {
        if (prefsDic == null)
        {
            ReadPrefs();
        }

        if (prefsDic.ContainsKey(key))
        {
            return (int)prefsDic[key];
        }
        return def;
    }

    /// <summary>
    /// Sets the float.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="val">Value.</param>
    public static void SetFloat(string key, float val)
    {
        if (prefsDic == null)
        {
            ReadPrefs();
        }

        if (prefsDic.ContainsKey(key))
        {
            prefsDic[key] = val;
        }
        else
        {
            prefsDic.Add(key, val);
        }
    }

    /// <summary>
    /// Gets the float, or returns the default.
    /// </summary>
    /// <returns>The float.</returns>
    /// <param name="key">Key.</param>
    /// <param name="def">Def.</param>
    public static float GetFloat(string key, float def = 0)
    {
        if (prefsDic == null)
        {
            ReadPrefs();
        }

        if (prefsDic.ContainsKey(key))
        {
            return (float)prefsDic[key];
        }
        return def;
    }

    /// <summary>
    /// Determines if the prefs contains the key
    /// </summary>
    /// <returns><c>true</c>, if key was hased, <c>false</c> otherwise.</returns>
    /// <param name="key">Key.</param>
    public static bool HasKey(string key)
    {
        if (prefsDic == null)
        {
            ReadPrefs();
        }
        return prefsDic.ContainsKey(key);
    }
}
