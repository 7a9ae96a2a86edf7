/*
 * Static helpers that hold data paths and read and write objects as XML or in binary form. Sources
 * are local files, URLs fetched with WWW, and Resources text assets. With useCrypt, the writer
 * serializes with BinaryFormatter and stores the bytes as Base64 UTF-8 text. The readers reverse
 * this: read all the text, return null if it is empty, decode the Base64, then deserialize. The
 * useCrypt branches share the one static formatter bf.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class StorageConstants
{	public static string relativePathCards = "/Data/Cards/";
	public static string relativePathDecks = "/Data/Decks/";
	public static string relativePathCombos = "/Data/ComboLists/";
	public static string relativePathDialogue = "/Data/Dialogue/Dialogue.txt";
	public static string relativePathEnemies = "/Resources/Data/Enemies.txt";
	public static string relativePathIslands = "/Resources/Data/Islands.txt";	
	public static string relativePathAvatars = "/Data/Avatars/";
	public static string relativePathLevelUpRewards = "/Data/";
	
	public static string storageExtension = ".bytes";
	public static BinaryFormatter bf = new BinaryFormatter();
	
	public static Texture2D getResource(string name)
	{
		// The name is relative to a Dependencys folder under Resources. A missing texture yields
		// null.
		return (Texture2D) Resources.Load("Dependencys/" + name, typeof(Texture2D));
	}

    public static string SerializeObject(object o)
    {
        // Uses the runtime type, so reading the result back needs that same type.
        XmlSerializer ser = new XmlSerializer(o.GetType());
        using (StringWriter textWriter = new StringWriter())
        {
            ser.Serialize(textWriter, o);
            var result = textWriter.ToString();
            textWriter.Close();
            textWriter.Dispose();
            return result;
        }
    }

    public static void SerializeAndStoreObject(object o, string path, bool useCrypt = false)
    {
        XmlSerializer ser = new XmlSerializer(o.GetType());

        // File.Create truncates any existing file at the path.
        using (FileStream fs = File.Create(path))
        {
            if (!useCrypt)
            {
                using (TextWriter writer = new StreamWriter(fs, Encoding.UTF8))
                {
                    ser.Serialize(writer, o);
                }
            }
            else
            {
                MemoryStream memoryStream = new MemoryStream();
                bf.Serialize(memoryStream, o);
                // Base64 turns every 3 bytes into 4 characters, so the file holds plain text.
                string encoded = Convert.ToBase64String(memoryStream.ToArray());

                using (TextWriter writer = new StreamWriter(fs, Encoding.UTF8))
                {
					writer.Write(encoded);
                }
            }
        }
    }

    /// <summary>
    /// useCrypt must match the value used when the file was written.
    /// </summary>
    public static T DeserializeObjectFromPersistentStore<T>(string path, bool useCrypt = false) where T : class
	{
        using (FileStream fs = File.OpenRead(path))
        {
            if (!useCrypt)
            {
                XmlSerializer ser = new XmlSerializer(typeof(T));
                using (TextReader textReader = new StreamReader(fs, Encoding.UTF8))
                {
                    // "as T" gives null instead of throwing when the result is a different type.
                    return ser.Deserialize(textReader) as T;
                }
            }
            else
            {
				string serializedObject = String.Empty;

				StreamReader sr = new StreamReader(fs, Encoding.UTF8);
				try
				{
					serializedObject = sr.ReadToEnd();
				}
				finally
				{
					if(sr != null)
					{
						sr.Dispose();
					}
				}
				
				// An empty file returns null; otherwise it would reach the formatter as zero
				// bytes.
				if(serializedObject == String.Empty)
				{
					return null;
				}
				
				MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(serializedObject));
               
				return bf.Deserialize(memoryStream) as T;
            }

        }
	}

	public static T DeserializeObjectFromStore<T>(string path, bool useCrypt = false) where T : class
	{
		using (WWW www = new WWW(path))
		{
			// Blocks the calling thread until the download completes.
			while (!www.isDone)
			{
			}

			XmlSerializer ser = new XmlSerializer(typeof(T));

			if (!useCrypt)
			{
				using (MemoryStream memoryStream = new MemoryStream(www.bytes))
				{
					using (TextReader textReader = new StreamReader(memoryStream, Encoding.UTF8))
					{
						return ser.Deserialize(textReader) as T;
					}
				}
			}
			else
			{
				using (MemoryStream memoryStream = new MemoryStream(www.bytes))
				{
					using (TextReader textReader = new StreamReader(memoryStream, Encoding.UTF8))
					{
						string serializedObject = textReader.ReadToEnd();

						if (serializedObject == string.Empty)
						{
							return null;
						}

						MemoryStream newMemoryStream = new MemoryStream(Convert.FromBase64String(serializedObject));

						return bf.Deserialize(newMemoryStream) as T;
					}
				}
			}
		}
	}

    public static T DeserializeObjectFromAssets<T>(string name) where T : class
	{
		// The name is relative to a Resources folder and has no file extension.
		TextAsset textAsset = Resources.Load(name) as TextAsset;

		if (textAsset == null)
		{
            Debug.Log("NOTHING FOUND");
			return null;
		}

		XmlSerializer ser = new XmlSerializer(typeof(T));

		using (TextReader textReader = new StringReader(textAsset.text))
		{
			return ser.Deserialize(textReader) as T;
		}
	}
	
	/// <summary>
	/// Copies the raw UTF-16 characters at two bytes each, so "ab" becomes 4 bytes. GetString
	/// reverses this, and an odd trailing byte is dropped.
	/// </summary>
	private static byte[] GetBytes(string str)
	{
    	byte[] bytes = new byte[str.Length * sizeof(char)];
		System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
		return bytes;
	}
	 
	private static string GetString(byte[] bytes)
	{
		char[] chars = new char[bytes.Length / sizeof(char)];
		System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
		return new string(chars);
	}

    /// <summary>
    /// o only supplies the type. A new object is returned, and o's own fields are not filled in.
    /// </summary>
    public static object DeserializeObject(string data, object o)
    {
        XmlSerializer ser = new XmlSerializer(o.GetType());



        using (StringReader textReader = new StringReader(data))
        {
            var result = ser.Deserialize(textReader);
            textReader.Close();
            textReader.Dispose();
            return result;
        }
    }
	
	public static void BinarySerialize(object o, string path)
	{
		// FileMode.Create overwrites an existing file. This method uses its own formatter rather
		// than bf.
		FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Write);
		BinaryFormatter formatter = new BinaryFormatter();
	
		try
		{
			formatter.Serialize(fs, o);
			fs.Flush();
		}
		finally
		{
			fs.Close();
		}
	}
	
	public static object BinaryDeserialize(string path)
	{
		FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
		BinaryFormatter formatter = new BinaryFormatter();
	
		object obj;
		try
		{
			obj = formatter.Deserialize(fs);
			fs.Flush();
		}
		finally
		{
			fs.Close();
		}
		return obj;
	}

    /// <summary>
    /// Expects the asset's bytes to be raw formatter output, not Base64. Returns null when the
    /// resource is missing.
    /// </summary>
    public static object BinaryDeserializeTextFile(string resourceFileName)
    {
		TextAsset textAsset = Resources.Load(resourceFileName) as TextAsset;

		if (textAsset == null)
		{
			return null;
		}

		BinaryFormatter formatter = new BinaryFormatter();
		
        Stream fs = new MemoryStream(textAsset.bytes);
			
		object obj = formatter.Deserialize(fs);
		fs.Flush();
        fs.Close();
		return obj;
	}
}
