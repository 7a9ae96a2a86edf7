/*
 * Class to abstract valid Android Locales to be used for language delegation
*/
public static class DeviceLocale
{
	/// <summary>
	/// Locale for Canada
	/// </summary>
	public const string CANADA = "en_CA";
	
	/// <summary>
	/// Gets the locale.
	/// </summary>
	/// <returns>
	/// Current Device locale name
	/// </returns>
	public static string GetLocale()
	{
		// Returns a fixed value without querying the device, so every device gets the same result.
		return "";
	}
}
