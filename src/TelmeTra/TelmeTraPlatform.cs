/*
 * Keeps the chosen store platform in a shared static field and reads app details from a Java
 * object created over JNI. The static constructor sets the platform to Google and builds the
 * binding on first use of any member, including a write through SetPlatform. A value set through
 * SetPlatform is stored after the constructor has run, so it replaces that Google default.
 */
using UnityEngine;

namespace TelmeTra{
	/// <summary>
	/// The platform that this plugin is being loaded into
	/// </summary>
	public static class TelmeTraPlatform 
	{
	    static AndroidJavaObject androidBinding;
		
	    public static Platform currentPlatform;

	    static TelmeTraPlatform()
		{
	        currentPlatform = Platform.GOOGLE;
	        // Attaches the current thread to the Java VM before the Java object is created.
	        AndroidJNI.AttachCurrentThread();
	        androidBinding = new AndroidJavaObject("com.brinerex.FLU.FLUBinding");
		}
		
		public static string getPlatform()
		{
			// Reached only if UNSET is assigned explicitly, since the static constructor starts
			// from GOOGLE.
			if (currentPlatform == Platform.UNSET)
			{
				Debug.LogError("!!!!!!!!! ----- CURRENT PLATFORM HAS NOT BEEN SET ON TELMETRA, DEFAULTING TO GOOGLE ------- !!!!!!!!!!");
				Debug.LogError("!!!!!!!!! ----- CURRENT PLATFORM HAS NOT BEEN SET ON TELMETRA, DEFAULTING TO GOOGL ------- !!!!!!!!!!");
				Debug.LogError("!!!!!!!!! ----- CURRENT PLATFORM HAS NOT BEEN SET ON TELMETRA, DEFAULTING TO GOOGL ------- !!!!!!!!!!");
				Debug.LogError("!!!!!!!!! ----- CURRENT PLATFORM HAS NOT BEEN SET ON TELMETRA, DEFAULTING TO GOOGL ------- !!!!!!!!!!");
				Debug.LogError("!!!!!!!!! ----- CURRENT PLATFORM HAS NOT BEEN SET ON TELMETRA, DEFAULTING TO GOOGL ------- !!!!!!!!!!");
				Debug.LogError("!!!!!!!!! ----- CURRENT PLATFORM HAS NOT BEEN SET ON TELMETRA, DEFAULTING TO GOOGL ------- !!!!!!!!!!");
				Debug.LogError("!!!!!!!!! ----- CURRENT PLATFORM HAS NOT BEEN SET ON TELMETRA, DEFAULTING TO GOOGL ------- !!!!!!!!!!");
			}
			
			switch (currentPlatform)
			{
				case Platform.AMAZON:
				return "Amazon";
				case Platform.GOOGLE:
				return "Google";
				case Platform.IOS:
				return "iOS";
				// Any other value, including UNSET, maps to "Google".
				default:
				return "Google";
			}
		}

	    public static string getAppID() 
		{
	        // Each getter calls the Java method of that name on the shared binding and returns its
	        // string.
	        return androidBinding.Call<string>("getAppID");
	    }

	    public static string getAppVersion() 
		{
	        return androidBinding.Call<string>("getAppVersion");
		}

	    public static string getLanguage() 
		{
	        return androidBinding.Call<string>("getLanguage");
		}

	    public static string getCountry() 
		{
	        return androidBinding.Call<string>("getCountry");
		}
		
	}
}
