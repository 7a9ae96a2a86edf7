// Stand-in for Prime31's P31Prefs (the iCloud key-value store): off iOS it keeps its values in PlayerPrefs, as the plugin does.
using UnityEngine;

public static class P31Prefs
{
	public static void setFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
	}

	public static bool synchronize()
	{
		PlayerPrefs.Save();
		return true;
	}
}
