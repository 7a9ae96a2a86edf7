/*
 * Lets game code choose the store platform by writing it into TelmeTraPlatform's shared
 * currentPlatform field.
 */
using UnityEngine;

public class BrinerexAdLib : MonoBehaviour
{

	/// <summary>
	/// Sets the platform so the plugin can look in the right place for the network SDK's
	/// </summary>
	/// <param name="currentPlatform">Current platform.</param>
	public static void SetPlatform(TelmeTra.Platform currentPlatform)
	{
		TelmeTra.TelmeTraPlatform.currentPlatform = currentPlatform;
	}

}
