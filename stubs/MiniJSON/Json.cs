// Stand-in for the MiniJSON library: parsing and writing handed to System.Text.Json, with MiniJSON's plain object model.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		static readonly JsonDocumentOptions readOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
		static readonly JsonWriterOptions writeOptions = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, SkipValidation = true };

		// Dictionary<string,object>, List<object>, string, long, double, bool or null; null when the text is not JSON.
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json, readOptions))
				{
					return ToObject(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
					{
						dict[p.Name] = ToObject(p.Value);
					}
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
					{
						list.Add(ToObject(item));
					}
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					string raw = e.GetRawText();
					long l;
					if (raw.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out l))
					{
						return l;
					}
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		public static string Serialize(object obj)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, writeOptions))
				{
					Write(w, obj);
				}
				return System.Text.Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		static void Write(Utf8JsonWriter w, object value)
		{
			if (value == null)
			{
				w.WriteNullValue();
			}
			else if (value is string || value is char || value is Enum)
			{
				w.WriteStringValue(value.ToString());
			}
			else if (value is bool)
			{
				w.WriteBooleanValue((bool)value);
			}
			else if (value is IDictionary)
			{
				w.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					w.WritePropertyName(entry.Key.ToString());
					Write(w, entry.Value);
				}
				w.WriteEndObject();
			}
			else if (value is IEnumerable)
			{
				w.WriteStartArray();
				foreach (object item in (IEnumerable)value)
				{
					Write(w, item);
				}
				w.WriteEndArray();
			}
			else if (value is float)
			{
				w.WriteNumberValue((float)value);
			}
			else if (value is double)
			{
				w.WriteNumberValue((double)value);
			}
			else if (value is decimal)
			{
				w.WriteNumberValue((decimal)value);
			}
			else if (value is ulong)
			{
				w.WriteNumberValue((ulong)value);
			}
			else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long)
			{
				w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			else
			{
				w.WriteStringValue(value.ToString());
			}
		}
	}
}
