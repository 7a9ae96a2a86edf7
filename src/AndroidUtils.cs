/*
 * Static helpers that call Java utility classes through JNI. Each call builds a new wrapper, makes
 * one call and disposes the wrapper when its using block ends, so nothing is kept between calls.
 */
using UnityEngine;

public class AndroidUtils : MonoBehaviour
{	
	public static void BackgroundGame()
	{
		using(AndroidJavaClass cls = new AndroidJavaClass("com.yerdy.services.util.YerdyUtil"))
		{
			// The returned bool is discarded; only the Java call's side effect matters here.
			cls.CallStatic<bool>("backgroundRoot");
		}
	}
	
	public static string GetUDID()
	{
		using(AndroidJavaClass cls = new AndroidJavaClass("com.yerdy.services.util.YerdyUtil"))
		{
			return cls.CallStatic<string>("getUDID");
		}
	}
	
	public static void DispatchMailto(string mailto)
	{
		using(AndroidJavaClass cls = new AndroidJavaClass("com.yerdy.services.util.FLAPSendEmail"))
		{
			cls.CallStatic("flapSendEmail", mailto);
		}
	}
	
	public static string GetCGMToken()
	{
		// Unlike the class-based helpers, this creates a new Java instance on every call.
		using (AndroidJavaObject cls = new AndroidJavaObject("com.yerdy.services.YerdyUnity"))
		{
			return cls.Call<string>("getPushToken");
		}
	}
	
	public static string getPushTokenType()
	{
		using (AndroidJavaObject cls = new AndroidJavaObject("com.yerdy.services.YerdyUnity"))
		{
			return cls.Call<string>("getPushTokenType");
		}
	}
}
