/*
 * BinaryFormatter helpers. BinarySerialize writes an object graph to a file, creating or
 * overwriting it. BinaryDeserialize reads a graph back from a file. BinaryDeserializeTextFile
 * deserializes the raw bytes of a TextAsset loaded from Resources, and logs and returns null when
 * the asset is not found. Callers cast the returned object to the type that was written.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary ;
using System.Xml.Serialization;
using UnityEngine;

	public class SerializationUtil
	{
		public static void BinarySerialize(object o, string path)
		{
			FileStream writer = new FileStream(path, FileMode.Create, FileAccess.Write,
				FileShare.Write);
			try
			{
			
			BinaryFormatter bf = new BinaryFormatter();
			bf.Serialize(writer, o);
			
				writer.Flush();
			}
			finally
			{
				writer.Close();
			}
		}
		
		public static object BinaryDeserialize(string path)
		{
			FileStream reader = new FileStream(path, FileMode.Open, FileAccess.Read,
				FileShare.Read);
			object o;
			try
			{
			
			BinaryFormatter bf = new BinaryFormatter();
			
			o = bf.Deserialize(reader);
			
				reader.Flush();
			}
			finally
			{
				reader.Close();
			}
			
			return o;
		}
	public static object BinaryDeserializeTextFile(string resourceFileName) 
		{
			Stream readerStream;
		UnityEngine.TextAsset xAsset = Resources.Load(resourceFileName) as UnityEngine.TextAsset;
			if(xAsset == null){
				Debug.Log("resource not found at "+resourceFileName);
				return null;
			}
		
			
			BinaryFormatter bf = new BinaryFormatter();
			 // TextAsset.bytes exposes the asset's raw bytes, so binary data stored as a resource
			 // can be deserialized without a file path.
			 readerStream = new MemoryStream(xAsset.bytes);
			object o = bf.Deserialize(readerStream);
			
			readerStream.Flush();
			readerStream.Close();
			return o;
		}
	}
