// Stand-in for Photon PUN's IDictionary.ToStringFull extension: writes every key and value, nested tables included.
using System.Collections;
using System.Text;

public static class PhotonExtensions
{
	public static string ToStringFull(this IDictionary origin)
	{
		StringBuilder text = new StringBuilder("{");
		foreach (DictionaryEntry entry in origin)
		{
			if (text.Length > 1)
			{
				text.Append(", ");
			}
			IDictionary nested = entry.Value as IDictionary;
			text.Append("(").Append(entry.Key).Append(")=").Append(nested != null ? nested.ToStringFull() : entry.Value);
		}
		return text.Append("}").ToString();
	}
}
