// The host example: does Unity's part for the game's scripts. It starts the stand-in servers,
// builds the scenes from the lists below, runs the player loop and takes typed commands on
// standard input in place of the touch screen (see README).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	// What the "LoadGame" scene holds: the start class and the managers that scene keeps.
	static readonly string[][] LoadGame =
	{
		new[] { "LoadingScreenCamera", "InitialLoadScene" },
		new[] { "Managers", "ManagersPersist", "KeychainPrefsAutoSave", "GameServicesManager", "StartInInitScene" },
		new[] { "Persist", "ObjectPersist", "SoundManager" },
		new[] { "TileManager", "TileManagerPersist" },
	};

	// What "GameNew" holds: the game's managers, menus and panels that the code reaches through
	// their static instance or FindObjectOfType, one object each.
	static readonly string[] GameNew =
	{
		"MenuManager", "UIHandler", "GameMain", "CardGameManager", "CardHandler", "AIHandler", "InventoryManager",
		"GameScenarioManager", "BSUserManager", "BSGamesManager", "LoginManager", "SocialManager", "EventsManager", "AchievementsManager", "StatsTracking",
		"PlayerLevelManager", "SinglePlayerEnergyManager", "ArenaEnergyManager", "ArenaOpponentsManager", "CardPackGenerator",
		"BackButtonManager", "NewVisualsCoordinator", "NewGenericDialog", "NewMainMenu", "NewWorldSelectPanel", "NewLevelSelectPanel",
		"NewArenaPanel", "NewDeckViewer", "NewCatalogueViewer", "CardEnchantPanel", "UnibillHelper", "NewStoreScreenPanel", "NewPackRewardPanel",
		"NewProfilePanel", "NewStatsPanel", "NewOptionsPanel", "NewLoginPanel", "NewPasswordPanel", "NewLoadPanel", "NewAsyncGameMenu",
		"NewChooseGameTypePanel", "NewMatchMakingHandler", "NewEmailInvitePanel", "NewFacebookHandler", "NewPullMessageHandler",
		"FacebookOpponentsPanel", "FacebookFriendsManager", "LeaderboardManager", "LeaderboardPanel", "DailyRewardPanel",
		"WeeklyRewardPanel", "EventPrizeDialog", "VictoryDefeat", "VersusGameMode", "VersusGameOver", "VSScreenPanel", "TutorialPanel",
		"ProfileHUDPanel", "UserAvatarSelectionPanel", "UserCastleSelectionPanel", "CardPopupMenu", "CastleSceneController",
		"GameEffectController", "GemParticleManager", "PracticeMatchSettings", "StarterBundleTimeTracker", "GiftManager",
		"BrinerexInterstitialManager", "BrinerexVideoManager", "OfferwallManager", "LocalNotificationManagerNew",
		"NetworkPicCache", "FetchPrices", "FetchPrizes", "FetchSettings", "FetchTime", "FetchLocalizations", "FetchExcludedWords",
		"ParseAdsService", "TelmeTraManager", "YerdyHandler", "SessionMHandler", "AppStoreLinkManager", "BundleTracker", "FbLikeButton",
		"GameHud", "DisableStart", "BatchAssetUnloader", "FadeController", "TweenController", "PersistentParticlePanel", "ScreenSizeController",
	};

	static readonly Assembly[] Assemblies = { typeof(InitialLoadScene).Assembly, typeof(GameObject).Assembly };

	static Type Find(string name)
	{
		return Assemblies.Select(a => a.GetType(name)).FirstOrDefault(t => t != null && typeof(Component).IsAssignableFrom(t));
	}

	static void Build(string objectName, params string[] types)
	{
		GameObject go = null;
		foreach (string name in types)
		{
			Type t = Find(name);
			if (t == null)
			{
				Console.WriteLine("host: no component " + name + " in this build");
				continue;
			}
			if (go == null)
			{
				go = new GameObject(objectName);
			}
			go.AddComponent(t);
		}
	}

	public static void RegisterScenes()
	{
		EngineHost.Scenes["LoadGame"] = () =>
		{
			Console.WriteLine("host: building scene LoadGame");
			GameObject cam = new GameObject("Main Camera");
			cam.AddComponent<Camera>();
			cam.tag = "MainCamera";
			foreach (string[] o in LoadGame) Build(o[0], o.Skip(1).ToArray());
			// The sound manager's volumes as the scene sets them: full scale for every kind of sound.
			SoundManager sound = GameObject.Find("Persist").GetComponent<SoundManager>();
			sound.volumeScalingFactor = sound.voVolume = sound.environmentVolume = sound.gameVolume = sound.guiVolume = sound.musicSoundVolume = 1f;
			// It holds no music source until it makes one (a gone object stands for the scene's None).
			sound.currentMusicSource = new GameObject("None").AddComponent<AudioSource>();
			UnityEngine.Object.DestroyImmediate(sound.currentMusicSource.gameObject);
		};
		EngineHost.Scenes["GameNew"] = () =>
		{
			Console.WriteLine("host: building scene GameNew");
			foreach (string name in GameNew) Build(name, name);
			Build("VersionNo", "UILabel", "VersionNo");
			// Objects whose scripts show and hide their first child.
			foreach (string name in new[] { "FreeGemButtonControl", "GuiMenuOKCancel" })
			{
				Build(name, name);
				new GameObject("Content").transform.parent = GameObject.Find(name).transform;
			}
			// The offerwall and video providers under the offerwall manager; the game-over ad runner with
			// its provider; the interstitial menu that MenuManager opens.
			Build("Offerwalls", "AarkiOfferwall", "AdColonyVideoWall");
			GameObject.Find("Offerwalls").transform.parent = GameObject.Find("OfferwallManager").transform;
			Build("GameOverAdRunner", "GameOverAdRunner", "MessagingAdProvider");
			Build("InterstitialMenuHandler", "InterstitialMenuHandler");
			GameObject.Find("TelmeTraManager").GetComponent<TelmeTraManager>().enableInterstitials = true;
			// The scene's main dialog is the one reached through NewGenericDialog.instance.
			GameObject.Find("NewGenericDialog").GetComponent<NewGenericDialog>().isStaticInstance = true;
		};
	}

	static object Argument(string s)
	{
		if (s == null) return null;
		int i; float f; bool b;
		if (int.TryParse(s, out i)) return i;
		if (float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f)) return f;
		if (bool.TryParse(s, out b)) return b;
		return s;
	}

	static void Send(string target, string message, string arg)
	{
		GameObject go = GameObject.Find(target);
		if (go == null)
		{
			Type t = Find(target);
			Component c = t == null ? null : UnityEngine.Object.FindObjectOfType(t) as Component;
			go = c == null ? null : c.gameObject;
		}
		if (go == null)
		{
			Console.WriteLine("host: nothing named " + target);
			return;
		}
		go.SendMessage(message, Argument(arg), SendMessageOptions.DontRequireReceiver);
	}

	public static int Main(string[] args)
	{
		Servers.Start();
		RegisterScenes();
		EngineHost.LoadScene("LoadGame");
		EngineHost.Frames(150);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] w = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			switch (w[0])
			{
				case "send": if (w.Length >= 3) Send(w[1], w[2], w.Length > 3 ? w[3] : null); EngineHost.Frame(); break;
				case "add":
					Type t = w.Length > 1 ? Find(w[1]) : null;
					if (t == null) { Console.WriteLine("host: no component " + (w.Length > 1 ? w[1] : "")); break; }
					EngineHost.FillReferences(new GameObject(w[1]).AddComponent(t));
					EngineHost.Frame();
					break;
				case "frames": EngineHost.Frames(w.Length > 1 ? int.Parse(w[1]) : 1); break;
				case "key": Input.HostKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); EngineHost.Frame(); break;
				case "pause": EngineHost.Pause(w.Length < 2 || w[1] != "false"); EngineHost.Frame(); break;
				case "quit": EngineHost.Quit(); Servers.Stop(); return 0;
				default: Console.WriteLine("host: commands are send, add, frames, key, pause, quit"); break;
			}
		}
		EngineHost.Frames(300);
		EngineHost.Quit();
		Servers.Stop();
		return 0;
	}
}
