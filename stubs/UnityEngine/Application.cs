// Stand-in for UnityEngine.Application and SceneManagement.SceneManager: an Android player whose folders and language come from settings, and scene loads from EngineHost.Scenes.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { English = 10, French = 14, Unknown = 42 }

	public static class Application
	{
		// GAME_DATA_DIR, else the folder "data" in the working directory; created if missing.
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				dir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "data" : dir);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		// The phone's language code: GAME_LANGUAGE (such as "fr"), else this machine's culture's (English when it has none).
		internal static string languageCode
		{
			get
			{
				string code = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
				if (!string.IsNullOrEmpty(code)) return code;
				return string.IsNullOrEmpty(CultureInfo.CurrentCulture.Name) ? "en" : CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
			}
		}
		// The language of that code, by its English name.
		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage lang;
				return Enum.TryParse(CultureInfo.GetCultureInfo(languageCode).EnglishName.Split(' ')[0], out lang) ? lang : SystemLanguage.Unknown;
			}
		}
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int targetFrameRate = -1;
		public static int loadedLevel { get { return EngineHost.level; } }
		public static string loadedLevelName { get { return EngineHost.levelName; } }

		public static void LoadLevel(string name) { EngineHost.Request(name, false); }
		public static void LoadLevel(int index) { EngineHost.Request(EngineHost.SceneName(index), false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return EngineHost.Request(levelName, true); }

		public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL: " + url); }
		public static void Quit() { EngineHost.quitRequested = true; Console.WriteLine("Application.Quit"); }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { EngineHost.Request(sceneName, false); }
		public static void LoadScene(int sceneBuildIndex) { EngineHost.Request(EngineHost.SceneName(sceneBuildIndex), false); }
	}
}
