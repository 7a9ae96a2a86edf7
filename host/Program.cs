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
			Build("LevelInspector", "SinglePlayerLevelInspector");
			Build("SelectContainer", "GameObjectAnchorControl");
			Build("DropdownMenu", "DropdownMenu");
			AdventureIslands();
			// The match screen's two player panels.
			UIHandler ui = GameObject.Find("UIHandler").GetComponent<UIHandler>();
			ui.player1Info = new GameObject("Player1Info").AddComponent<PlayerInfo>();
			ui.player2Info = new GameObject("Player2Info").AddComponent<PlayerInfo>();
			// Each holds the basic castle until the match builds its own.
			ui.player1Info.towerDisplay = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load(ResourceKeys.Prefab_Tower + "Basic"))).GetComponent<TowerDisplay>();
			ui.player2Info.towerDisplay = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load(ResourceKeys.Prefab_Tower + "Basic_Enemy"))).GetComponent<TowerDisplay>();
			ui.helpText = OwnWidgets(new GameObject("HelpText").AddComponent<AnimatedText>());
			ui.salvageText = OwnWidgets(new GameObject("SalvageText").AddComponent<MovingText>());
			ui.salvageText.transform.parent = ui.transform;
			foreach (PlayerInfo info in new[] { ui.player1Info, ui.player2Info })
			{
				OwnWidgets(info);
				info.gemBookAnim = new GameObject("GemBookAnim").AddComponent<GemsFromBookAnimation>();
				info.gemBookAnim.transform.parent = info.transform;
				info.gemBookAnim.isLeftPlayer = info == ui.player1Info;
				info.gemBookAnim.gemParents = new GameObject[6];
				info.gemBookAnim.miniGems = new UISprite[6];
				for (int i = 0; i < 6; i++)
				{
					info.gemBookAnim.gemParents[i] = new GameObject("GemParent" + i);
					info.gemBookAnim.gemParents[i].transform.parent = info.gemBookAnim.transform;
					info.gemBookAnim.miniGems[i] = new GameObject("MiniGem").AddComponent<UISprite>();
					info.gemBookAnim.miniGems[i].transform.parent = info.gemBookAnim.gemParents[i].transform;
				}
			}
			CardTable();
			Build("GameSpeedController", "GameSpeedController");
			Build("TitleDropdown", "TweenPosition", "TitleDropdown");
			// The turn banner: its background and label on one object.
			BannerMessage banner = new GameObject("Banner").AddComponent<BannerMessage>();
			banner.bannerBG = banner.transform;
			banner.gameObject.AddComponent<UISlicedSprite>();
			banner.label = banner.gameObject.AddComponent<UILabel>();
			// The end screen's tweened coin and XP counters.
			VictoryDefeat end = GameObject.Find("VictoryDefeat").GetComponent<VictoryDefeat>();
			end.gainedCoinsObject = Tweened("GainedCoins");
			end.gainedXPObject = Tweened("GainedXP");
			end.experienceSound = new GameObject("ExperienceSound").AddComponent<AudioSource>();
			end.experienceSound.clip = (AudioClip)Resources.Load("Sounds/Experience", typeof(AudioClip));
			end.smartDefeat = OwnWidgets(new GameObject("SmartDefeat").AddComponent<SmartDefeatScreen>());
			end.nextLevelReward = OwnWidgets(new GameObject("NextLevelReward").AddComponent<LevelRewardDisplay>());
			end.justAwardedReward = OwnWidgets(new GameObject("JustAwardedReward").AddComponent<LevelRewardDisplay>());
			// The scene's main dialog is the one reached through NewGenericDialog.instance.
			GameObject.Find("NewGenericDialog").GetComponent<NewGenericDialog>().isStaticInstance = true;
			// The daily reward panel's five boxes.
			DailyRewardPanel daily = GameObject.Find("DailyRewardPanel").GetComponent<DailyRewardPanel>();
			daily.rewardBoxes = new ToggleButton[5];
			for (int i = 0; i < daily.rewardBoxes.Length; i++) daily.rewardBoxes[i] = new GameObject("RewardBox" + i).AddComponent<ToggleButton>();
		};
	}

	// The adventure's islands as the level select scene holds them: five worlds of five opponents,
	// each opponent with three difficulty levels that play the opponent deck the build ships.
	static void AdventureIslands()
	{
		NewLevelSelectPanel panel = GameObject.Find("NewLevelSelectPanel").GetComponent<NewLevelSelectPanel>();
		panel.worldMarkers = new WorldMarkers[GameConstants.TotalNumberOfSinglePlayerWorlds];
		for (int w = 0; w < panel.worldMarkers.Length; w++)
		{
			WorldMarkers world = new GameObject("World" + w).AddComponent<WorldMarkers>();
			world.islandNumber = w;
			world.levelMarkers = new SingleplayerLevelMarker[GameConstants.TotalNumberOfEnemiesPerWorld];
			for (int l = 0; l < world.levelMarkers.Length; l++)
			{
				SingleplayerLevelMarker m = new GameObject("Level" + l).AddComponent<SingleplayerLevelMarker>();
				m.transform.parent = world.transform;
				m.opponentName = SinglePlayerConstants.SINGLEPLAYER_AVATAR_KEYS[w * 5 + l].Replace('_', ' ');
				m.difficultyLevels = new OpponentDifficultyLevel[3];
				for (int d = 0; d < 3; d++)
				{
					m.difficultyLevels[d] = new OpponentDifficultyLevel { opponentDeck = "goblin1", rewardCoins = 10 * (w + 1) * (d + 1), rewardExp = 10 * (w + 1) * (d + 1) };
				}
				world.levelMarkers[l] = m;
			}
			panel.worldMarkers[w] = world;
		}
	}

	// The match screen's card table: the card pool with its card prefab, and the places of the
	// player's five cards and of the AI's.
	static void CardTable()
	{
		CardHandler h = GameObject.Find("CardHandler").GetComponent<CardHandler>();
		CardPrefabHolder pool = new GameObject("CardPrefabHolder").AddComponent<CardPrefabHolder>();
		pool.cardPrefab = new GameObject("Card");
		foreach (Type t in new[] { typeof(BoxCollider), typeof(TweenRotation), typeof(TweenPosition), typeof(TweenScale), typeof(Spin), typeof(CardInfo), typeof(CardEffect), typeof(TriggerCheck) })
		{
			pool.cardPrefab.AddComponent(t);
		}
		BoxCollider blocker = new GameObject("FannedBlocker").AddComponent<BoxCollider>();
		blocker.transform.parent = pool.cardPrefab.transform;
		new GameObject("Shadow").transform.parent = blocker.transform;
		pool.cardPrefab.GetComponent<TriggerCheck>().fannedBlocker = blocker;
		pool.cardPrefab.GetComponent<CardInfo>().cardEffect = pool.cardPrefab.GetComponent<CardEffect>();
		CardBackHolder backs = new GameObject("CardBackHolder").AddComponent<CardBackHolder>();
		backs.cardBacks = new Texture2D[4];
		for (int i = 0; i < backs.cardBacks.Length; i++) backs.cardBacks[i] = new Texture2D(4, 4) { name = ((CardRarity)i).ToString() };
		pool.cardPrefab.SetActive(false);
		h.playerHandCards = new CardInfo[5];
		h.aiCardHolder = new GameObject("AiCardHolder").transform;
		h.playerCardHolders = Places("CardHolder", 5);
		h.aiVisualCardHolders = Places("AiVisualCardHolder", 5);
		h.aiCardPlaceholders = Places("AiCardPlaceholder", 5);
		h.fannedCardPositions = Places("FannedCardPosition", 5);
	}

	// Each label, sprite and texture of the component its own, on a child, as the scene gives it.
	static T OwnWidgets<T>(T c) where T : Component
	{
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (!typeof(UIWidget).IsAssignableFrom(f.FieldType) || f.GetValue(c) != null) continue;
			GameObject child = new GameObject(f.Name);
			child.transform.parent = c.transform;
			f.SetValue(c, child.AddComponent(f.FieldType));
		}
		return c;
	}

	// An object and its first child, each with a position tween.
	static GameObject Tweened(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<TweenPosition>();
		GameObject child = new GameObject(name + "Label");
		child.AddComponent<TweenPosition>();
		child.transform.parent = go.transform;
		return go;
	}

	static Transform[] Places(string name, int n)
	{
		GameObject parent = new GameObject(name + "s");
		Transform[] places = new Transform[n];
		for (int i = 0; i < n; i++)
		{
			places[i] = new GameObject(name + i).transform;
			places[i].parent = parent.transform;
		}
		return places;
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
				case "wait": System.Threading.Thread.Sleep((int)(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture) * 1000)); EngineHost.Frame(); break;
				case "pause": EngineHost.Pause(w.Length < 2 || w[1] != "false"); EngineHost.Frame(); break;
				case "quit": EngineHost.Quit(); Servers.Stop(); return 0;
				default: Console.WriteLine("host: commands are send, add, frames, wait, key, pause, quit"); break;
			}
		}
		EngineHost.Frames(300);
		EngineHost.Quit();
		Servers.Stop();
		return 0;
	}
}
