// Stand-in for the HTTP library's Headers: header names (case-insensitive) with their values, in order.
using System;
using System.Collections.Generic;

namespace HTTP
{
	public class Headers
	{
		readonly List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();

		public void Add(string name, string value)
		{
			items.Add(new KeyValuePair<string, string>(name, value));
		}

		public void Set(string name, string value)
		{
			items.RemoveAll(kv => string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase));
			Add(name, value);
		}

		public string Get(string name)
		{
			foreach (KeyValuePair<string, string> kv in items)
			{
				if (string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase))
				{
					return kv.Value;
				}
			}
			return null;
		}

		public List<string> GetAll(string name)
		{
			List<string> values = new List<string>();
			foreach (KeyValuePair<string, string> kv in items)
			{
				if (string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase))
				{
					values.Add(kv.Value);
				}
			}
			return values;
		}

		public List<string> Keys
		{
			get
			{
				List<string> keys = new List<string>();
				foreach (KeyValuePair<string, string> kv in items)
				{
					if (!keys.Exists(k => string.Equals(k, kv.Key, StringComparison.OrdinalIgnoreCase)))
					{
						keys.Add(kv.Key);
					}
				}
				return keys;
			}
		}
	}
}
