/*
 * Static wrappers around a Java network speed-up client. Init passes the current Unity activity
 * along with the app ID and key, SetEnabled toggles the client, and EnableDebugLogs sets a Java
 * log-level constant.
 */
using UnityEngine;

public class PZAndroid :  MonoBehaviour {

	public static void SetEnabled(bool enabled)
	{
		new AndroidJavaClass("com.packetzoom.speed.PacketZoomClient").CallStatic("setEnabled", enabled);
	}

	public static void Init(string appId, string apiKey)
	{
		new AndroidJavaClass("com.packetzoom.speed.PacketZoomClient").CallStatic("init", new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"), appId, apiKey);
	}

	public static void EnableDebugLogs()
	{
		// The level is read as a Java static object, not as a number.
		AndroidJavaObject debugLogs = new AndroidJavaClass("com.packetzoom.speed.PZLogLevel").GetStatic<AndroidJavaObject>("pzlogDEBUG1");
		new AndroidJavaClass("com.packetzoom.speed.PacketZoomClient").CallStatic("setLogLevel", debugLogs);
	}

}
