/*
 * Static wrappers around a Java network speed-up client. Init passes the current Unity activity
 * along with the app ID and key, SetEnabled toggles the client, and EnableDebugLogs sets a Java
 * log-level constant.
 */
using UnityEngine;

public class PZAndroid :  MonoBehaviour {

	public static void SetEnabled(bool enabled)
	{
		using (AndroidJavaClass client = new AndroidJavaClass("com.packetzoom.speed.PacketZoomClient"))
			client.CallStatic("setEnabled", enabled);
	}

	public static void Init(string appId, string apiKey)
	{
		using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
		using (AndroidJavaClass client = new AndroidJavaClass("com.packetzoom.speed.PacketZoomClient"))
			client.CallStatic("init", activity, appId, apiKey);
	}

	public static void EnableDebugLogs()
	{
		// The level is read as a Java static object, not as a number.
		using (AndroidJavaClass level = new AndroidJavaClass("com.packetzoom.speed.PZLogLevel"))
		using (AndroidJavaObject debugLogs = level.GetStatic<AndroidJavaObject>("pzlogDEBUG1"))
		using (AndroidJavaClass client = new AndroidJavaClass("com.packetzoom.speed.PacketZoomClient"))
			client.CallStatic("setLogLevel", debugLogs);
	}

}
