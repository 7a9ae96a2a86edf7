/*
 * Validates the ping arguments, logging a Unity error and returning early if any of them is null.
 */
using UnityEngine;

/// <summary>
/// Conversion ping.
/// </summary>
public static class GoogleConversionPing
{
	/// <summary>
	/// Ping the specified conversion.
	/// </summary>
	/// <param name="conversionId">Conversion identifier.</param>
	/// <param name="label">Conversion label.</param>
	/// <param name="value">Value of the conversion (defaults to 0)</param>
	public static void ping(string conversionId, string label, string value = "0", bool repeatable = false)
	{
		// repeatable is a bool and cannot be null, so only the three strings are checked.
		if(conversionId == null || label == null || value == null)
		{
			Debug.LogError("GoogleConversionPing: conversionId, label, and value MUST NOT be null");
			return;	
		}
	}
}
