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
		"LaunchRewards",
		"ServiceGameObject",
		"VersusPhotonManager",
		"ReloadGame",
		"RunnerStoreManager",
		"EventNewDialog",
	};

	// Objects that the scene holds under its panels, and prefabs that the code copies (under the inactive
	// root "Prefabs"): path, component type, then the field values that the scene gives it where the code's
	// default is not the scene's ("field=value"; a reference is a path here, made empty if nothing else makes it,
	// with a component of the field's type, or a Resources path; an array is comma-separated). A prefab's other references each get a child of
	// their own, as the prefab's parts are, so that every copy has its own.
	static readonly string[][] Parts =
	{
		new[] { "Prefabs/Card", "SimpleCardView" }, new[] { "Prefabs/Card", "CardButtonControl" }, new[] { "Prefabs/Card", "UIButtonScale" },
		new[] { "Prefabs/Card", "UIButtonOffset" }, new[] { "Prefabs/Card", "UIDragPanelContents" }, new[] { "Prefabs/Card", "SwipeToTransferDetector" },
		new[] { "Prefabs/Card", "UIButtonMessage" }, new[] { "Prefabs/Card", "CardEdgeColliderControl" },
		new[] { "NewGenericDialog", "NewGenericDialog", "isStaticInstance=true", "titleLabel=NewGenericDialog/Title", "bodyLabel=NewGenericDialog/Body" },
		// The login panels' text fields (type into one by `send <field> OnInput <text>`).
		new[] { "NewLoginPanel", "NewLoginPanel", "emailInput=NewLoginPanel/emailInput", "nameInput=NewLoginPanel/nameInput" },
		new[] { "NewPasswordPanel", "NewPasswordPanel", "passwordInput=NewPasswordPanel/passwordInput" },
		// The level select's star count; the level inspector's icons, costs and star rewards of its three difficulty buttons, and each world's opponents.
		new[] { "NewLevelSelectPanel", "NewLevelSelectPanel", "islandCount=NewLevelSelectPanel/IslandCount" },
		new[] { "NewLevelSelectPanel/IslandCount", "CounterObject", "countLabel=NewLevelSelectPanel/IslandCount/Label" },
		new[] { "LevelInspector", "SinglePlayerLevelInspector", "energyIcons=LevelInspector/E0,LevelInspector/E1,LevelInspector/E2", "lockIcons=LevelInspector/L0,LevelInspector/L1,LevelInspector/L2",
			"energyLabels=LevelInspector/Cost0,LevelInspector/Cost1,LevelInspector/Cost2", "starRewards=LevelInspector/Reward0,LevelInspector/Reward1,LevelInspector/Reward2,LevelInspector/Reward3,LevelInspector/Reward4", "starSprites=LevelInspector/Star0,LevelInspector/Star1,LevelInspector/Star2,LevelInspector/Star3,LevelInspector/Star4,LevelInspector/Star5",
			"opponentContainer=LevelInspector/Opponents" },
		new[] { "LevelInspector/Opponents", "OpponentContainer", "inspectorOpponentObjects=LevelInspector/Opponents/World0,LevelInspector/Opponents/World1,LevelInspector/Opponents/World2,LevelInspector/Opponents/World3,LevelInspector/Opponents/World4" },
		// The tutorial's dialog and its name field (its label shows the hint until the field is tapped: `send <field> OnSelect true`).
		new[] { "TutorialPanel", "TutorialPanel", "popupObject=TutorialPanel/Popup", "nameInput=TutorialPanel/Popup/NameInput" },
		new[] { "TutorialPanel/Popup/NameInput/Label", "UILabel", "mText=ENTER NAME" },
		new[] { "TutorialPanel/Popup/NameInput", "UIInput", "label=TutorialPanel/Popup/NameInput/Label", "eventReceiver=TutorialPanel", "functionName=OnNameSubmit" },
		new[] { "OfferwallManager/Offerwalls", "AarkiOfferwall" }, new[] { "OfferwallManager/Offerwalls", "AdColonyVideoWall" },
		new[] { "GameOverAdRunner", "GameOverAdRunner" }, new[] { "GameOverAdRunner", "MessagingAdProvider" },
		new[] { "InterstitialMenuHandler", "InterstitialMenuHandler" }, new[] { "TelmeTraManager", "TelmeTraManager", "enableInterstitials=true" },
		new[] { "NewDeckViewer/Deck", "UIGrid" },
		new[] { "NewDeckViewer/Deck", "CardAddControl", "cardPrefab=Prefabs/Card" },
		new[] { "NewDeckViewer/Collection", "UIGrid" },
		new[] { "NewDeckViewer/Collection", "CardAddControl", "cardPrefab=Prefabs/Card" },
		new[] { "NewDeckViewer", "NewDeckViewer", "deckAddControl=NewDeckViewer/Deck", "collectionAddControl=NewDeckViewer/Collection",
			"deckUIGrid=NewDeckViewer/Deck", "collectionUIGrid=NewDeckViewer/Collection", "arrows=NewDeckViewer/ArrowLeft,NewDeckViewer/ArrowRight" },
		new[] { "NewCatalogueViewer/Deck", "UIGrid" },
		new[] { "NewCatalogueViewer/Deck", "CardAddControl", "cardPrefab=Prefabs/Card" },
		new[] { "NewCatalogueViewer", "NewCatalogueViewer", "deckAddControl=NewCatalogueViewer/Deck", "deckUIGrid=NewCatalogueViewer/Deck",
			"arrows=NewCatalogueViewer/ArrowLeft,NewCatalogueViewer/ArrowRight" },
		new[] { "CardEnchantPanel/Card", "CardDisplayAddControl", "cardPrefab=Prefabs/Card" },
		new[] { "CardEnchantPanel", "CardEnchantPanel", "cardDisplayAddControl=CardEnchantPanel/Card", "cardName=CardEnchantPanel/Name", "tween=CardEnchantPanel/Tween" },
		new[] { "Prefabs/StoreButton", "SimpleStoreItemButton", "buttonBgs=Prefabs/StoreButton/Default,Prefabs/StoreButton/Sale,Prefabs/StoreButton/Featured" },
		new[] { "Prefabs/StoreButton", "CardEdgeColliderControl" }, new[] { "Prefabs/StoreButton", "UIDragPanelContents" },
		new[] { "NewStoreScreenPanel/Buttons", "UIGrid" },
		new[] { "NewStoreScreenPanel/Buttons", "StoreItemAddControl", "storeButtonPrefab=Prefabs/StoreButton" },
		new[] { "NewStoreScreenPanel/Items/Cards", "SimpleStoreItem", "itemTitle=Cards", "awardType=Cards" },
		new[] { "NewStoreScreenPanel/Items/Crystals", "SimpleStoreItem", "itemTitle=Crystals", "awardType=Crystals" },
		new[] { "NewStoreScreenPanel/Items/NoAds", "SimpleStoreItem", "itemTitle=NoAds", "awardType=No_Ads", "costType=RealMoney", "costAmnt=1.99", "googlePlayId=noads",
			"purchaseDescription=No more ads between matches" },
		new[] { "NewStoreScreenPanel/Items/Bundle", "SimpleStoreItem", "itemTitle=Bundle", "awardType=Bundle", "costType=RealMoney", "costAmnt=4.99", "googlePlayId=starterbundle",
			"buttonBG=Featured", "purchaseDescription=A rare pack, 1000 coins and 200 dust" },
		new[] { "NewStoreScreenPanel/Items/Single", "SimpleStoreItem", "itemTitle=Single", "awardType=Single_Pack", "costType=Coins", "costAmnt=50", "purchaseDescription=One card" },
		new[] { "NewStoreScreenPanel/Items/Basic", "SimpleStoreItem", "itemTitle=Basic", "awardType=Basic_Pack", "costType=Coins", "costAmnt=200", "purchaseDescription=Four cards, one of them common" },
		new[] { "NewStoreScreenPanel/Items/Rare", "SimpleStoreItem", "itemTitle=Rare", "awardType=Rare_Pack", "costType=Gems", "costAmnt=20", "purchaseDescription=Four cards, one of them rare" },
		new[] { "NewStoreScreenPanel/Items/Dust", "SimpleStoreItem", "itemTitle=Dust", "awardType=Dust_Pack", "costType=Gems", "costAmnt=30", "awardCurrencyType=EnchantDust", "awardAmnt=600",
			"purchaseDescription=600 dust for the forge" },
		new[] { "NewStoreScreenPanel/Items/Gems45", "SimpleStoreItem", "itemTitle=Gems45", "awardType=MediumGemPack", "costType=RealMoney", "costAmnt=4.99", "awardCurrencyType=Gems", "awardAmnt=45",
			"googlePlayId=gems45", "purchaseDescription=45 crystals" },
		new[] { "NewStoreScreenPanel/Items/Gems100", "SimpleStoreItem", "itemTitle=Gems100", "awardType=LargeGemPack", "costType=RealMoney", "costAmnt=9.99", "awardCurrencyType=Gems", "awardAmnt=100",
			"googlePlayId=gems100", "purchaseDescription=100 crystals" },
		new[] { "NewStoreScreenPanel", "NewStoreScreenPanel", "buttonAddControl=NewStoreScreenPanel/Buttons", "buttonUIGrid=NewStoreScreenPanel/Buttons",
			"arrows=NewStoreScreenPanel/ArrowLeft,NewStoreScreenPanel/ArrowRight", "bundleItem=NewStoreScreenPanel/Items/Bundle",
			"storeItemsMain=NewStoreScreenPanel/Items/Cards,NewStoreScreenPanel/Items/Crystals,NewStoreScreenPanel/Items/NoAds",
			"storeItemsCards=NewStoreScreenPanel/Items/Single,NewStoreScreenPanel/Items/Basic,NewStoreScreenPanel/Items/Rare,NewStoreScreenPanel/Items/Dust",
			"storeItemsGems=NewStoreScreenPanel/Items/Gems45,NewStoreScreenPanel/Items/Gems100",
			"masterStoreItems=NewStoreScreenPanel/Items/NoAds,NewStoreScreenPanel/Items/Bundle,NewStoreScreenPanel/Items/Gems45,NewStoreScreenPanel/Items/Gems100" },
		new[] { "DialogEventNew", "ReallyGenericDialog", "myType=EventNew" },
		new[] { "DialogEventPrize", "ReallyGenericDialog", "myType=EventPrize", "titleLabel=DialogEventPrize/Title" },
		new[] { "DialogLeaderboardTutorial", "ReallyGenericDialog", "myType=LeaderboardTutorial" },
		new[] { "Prefabs/ProductButton", "ProductButton" },
		new[] { "Prefabs/ProductButton", "ProductButtonPrice", "priceText=Prefabs/ProductButton/Price" },
		new[] { "storeMenu/Grid", "UIGrid" },
		new[] { "storeMenu", "ProductPanel", "panelVisible=false", "buttonContainerPrefab=Prefabs/ProductButton", "addButtonTo=storeMenu/Grid" },
		new[] { "NewPackRewardPanel/Card1", "UIButtonOffset" }, new[] { "NewPackRewardPanel/Card2", "UIButtonOffset" },
		new[] { "NewPackRewardPanel/Card3", "UIButtonOffset" }, new[] { "NewPackRewardPanel/Card4", "UIButtonOffset" },
		new[] { "NewPackRewardPanel", "NewPackRewardPanel", "cardViews=NewPackRewardPanel/Card1,NewPackRewardPanel/Card2,NewPackRewardPanel/Card3,NewPackRewardPanel/Card4",
			"cardPackRewardFinalAnchors=NewPackRewardPanel/Anchor1,NewPackRewardPanel/Anchor2,NewPackRewardPanel/Anchor3,NewPackRewardPanel/Anchor4",
			"cardCountLabels=NewPackRewardPanel/Count1/Label,NewPackRewardPanel/Count2/Label,NewPackRewardPanel/Count3/Label,NewPackRewardPanel/Count4/Label",
			"okButton=NewPackRewardPanel/Ok/Button", "rebuyButton=NewPackRewardPanel/Rebuy/Button" },
		new[] { "Prefabs/RankRow", "LeaderboardButton" },
		new[] { "LeaderboardPanel", "BSGetLeaderboardService" }, new[] { "LeaderboardPanel", "LeaderboardPanel", "leaderboardService=LeaderboardPanel", "rankPrefab=Prefabs/RankRow",
			"leaderboardGrid=LeaderboardPanel/Grid" },
		new[] { "Prefabs/ListTab", "GUISectionHeader" }, new[] { "Prefabs/GameRow", "GUIGameDescription" }, new[] { "Prefabs/GameRow", "UIButtonMessage" },
		new[] { "Prefabs/GameRow/forfeitButton", "UIButtonMessage" }, new[] { "Prefabs/GameRow/notifyButton", "UIButtonMessage" },
		new[] { "Prefabs/UserRow", "GUIUserDescription" }, new[] { "Prefabs/UserRow", "UIButtonMessage" },
		new[] { "NewAsyncGameMenu", "NewAsyncGameMenu", "ScrollListPanel=NewAsyncGameMenu/List", "TabPrefab=Prefabs/ListTab", "GameButtonPrefab=Prefabs/GameRow", "UserButtonPrefab=Prefabs/UserRow" },
		new[] { "gameListMenuView/List", "UIGridOffset" },
		new[] { "gameListMenuView", "GuiMenuGameList", "ScrollListPanel=gameListMenuView/List", "TabPrefab=Prefabs/ListTab", "GameButtonPrefab=Prefabs/GameRow",
			"UserButtonPrefab=Prefabs/UserRow" },
		new[] { "UIHandler/OpponentTimer", "RoundTimerDisplay" },
		// The runner's versus screen: a row for each of the three rounds and the total; its power-up screen's names.
		new[] { "versusMenuView/Round1", "GUIRoundDescription" }, new[] { "versusMenuView/Round2", "GUIRoundDescription" },
		new[] { "versusMenuView/Round3", "GUIRoundDescription" }, new[] { "versusMenuView/Total", "GUIRoundDescription" },
		new[] { "powerUpsMenuView", "GuiMenuPowerUpCloudNames" }, new[] { "versusMenuView/Next", "GUIButtonGroupData" },
		new[] { "versusMenuView/PlayerWin", "GuiMenuVersusWinnerSprite" }, new[] { "versusMenuView/OpponentWin", "GuiMenuVersusWinnerSprite" },
		new[] { "versusMenuView", "GuiMenuVersus", "roundTimeObjects=versusMenuView/Round1,versusMenuView/Round2,versusMenuView/Round3,versusMenuView/Total",
			"nextButtonObject=versusMenuView/Next",
			"playerWinGroup=versusMenuView/PlayerWin", "opponentWinGroup=versusMenuView/OpponentWin" },
		// The arena's three opponent displays (tap one by `send NewArenaPanel/Opponent0 BattleOpponent`).
		new[] { "NewArenaPanel/Opponent0", "ArenaOpponentDisplay", "opponentNumber=0" }, new[] { "NewArenaPanel/Opponent1", "ArenaOpponentDisplay", "opponentNumber=1" },
		new[] { "NewArenaPanel/Opponent2", "ArenaOpponentDisplay", "opponentNumber=2" },
		new[] { "NewArenaPanel", "NewArenaPanel", "opponentDisplays=NewArenaPanel/Opponent0,NewArenaPanel/Opponent1,NewArenaPanel/Opponent2" },
		// The versus screen's two player displays; the weekly reward's rank tiers (best first) and their three boxes.
		new[] { "VSScreenPanel/User", "PreGamePlayerDisplay" }, new[] { "VSScreenPanel/Opponent", "PreGamePlayerDisplay" },
		new[] { "VSScreenPanel", "VSScreenPanel", "userDisplay=VSScreenPanel/User", "opponentDisplay=VSScreenPanel/Opponent" },
		new[] { "WeeklyRewardPanel", "WeeklyRewardPanel", "rewardThresholds=10,50,100", "rewardAmounts=30,20,10",
			"rewardBoxes=WeeklyRewardPanel/Box0,WeeklyRewardPanel/Box1,WeeklyRewardPanel/Box2" },
		new[] { "Prefabs/FBUserRow", "FBUserButton" }, new[] { "FacebookOpponentsPanel/List", "UIGrid" },
		new[] { "FacebookOpponentsPanel", "FacebookOpponentsPanel", "PlayerPrefab=Prefabs/FBUserRow", "scrollListGrid=FacebookOpponentsPanel/List" },
		new[] { "SocialManager", "FBScoreManager" },
		// The events manager's services, and an event panel, small and full screen, for each kind of event.
		new[] { "EventsManager", "EventsManager", "eventGetService=EventsManager", "eventPostService=EventsManager" },
		new[] { "Events/arena", "EventPanel", "eventKey=arena" }, new[] { "Events/battle", "EventPanel", "eventKey=battle" },
		new[] { "Events/dust", "EventPanel", "eventKey=dust" }, new[] { "Events/arenaFull", "EventPanel", "eventKey=arena", "isFullScreen=true" },
		new[] { "Events/battleFull", "EventPanel", "eventKey=battle", "isFullScreen=true" },
		new[] { "Events/dustFull", "EventPanel", "eventKey=dust", "isFullScreen=true" }, new[] { "NewMainMenu/EventsBadge", "EventsBadge" },
		// The achievements menu's list (the manager's object is that menu's panel: leaving the menu hides it).
		new[] { "AchievementsManager/List", "UIGridOffset" }, new[] { "AchievementsManager/List", "AchievementsList" },
		// The practice match's opponent starts as the code's own start values (GameConstants').
		new[] { "PracticeMatchSettings", "PracticeMatchSettings", "startingTower=20", "startingWall=10", "startingGems=5", "startingMagic=2" },
		// Both players' start gems and magic in every card match (GameScenarios.txt's default row holds the same).
		new[] { "GameScenarioManager", "GameScenarioManager", "player1_startGems=5", "player1_startMagic=2", "player2_startGems=5", "player2_startMagic=2" },
		// The match's self-damage particles; the end screen's level label and its level-up and rank-up effects, with their tweens.
		new[] { "Prefabs/SelfWallParticles", "ParticleSystem" }, new[] { "Prefabs/SelfTowerParticles", "ParticleSystem" }, new[] { "Prefabs/SelfMineParticles", "ParticleSystem" },
		new[] { "NewVisualsCoordinator", "NewVisualsCoordinator", "selfWallParticles=Prefabs/SelfWallParticles", "selfTowerParticles=Prefabs/SelfTowerParticles",
			"selfMineParticles=Prefabs/SelfMineParticles" },
		new[] { "VictoryDefeat/CurrentLevel", "TweenScale" }, new[] { "VictoryDefeat/LevelUp", "TweenScale" }, new[] { "VictoryDefeat/LevelUp", "TweenAlpha" },
		new[] { "VictoryDefeat/LevelUp", "LevelUpEffects", "scale=VictoryDefeat/LevelUp", "alpha=VictoryDefeat/LevelUp" },
		new[] { "VictoryDefeat/RankUp", "TweenScale" }, new[] { "VictoryDefeat/RankUp", "TweenAlpha" },
		new[] { "VictoryDefeat/RankUp", "LevelUpEffects", "scale=VictoryDefeat/RankUp", "alpha=VictoryDefeat/RankUp" },
		new[] { "VictoryDefeat", "VictoryDefeat", "currentLevelLabel=VictoryDefeat/CurrentLevel", "levelUpObject=VictoryDefeat/LevelUp", "rankUpObject=VictoryDefeat/RankUp" },
		// The profile's avatar and castle pickers: the button prefab, the grids of copies, the avatars' scroll arrows.
		new[] { "Prefabs/AvatarButton", "UIButton" }, new[] { "Prefabs/AvatarButton", "AvatarButtonControl" },
		new[] { "UserAvatarSelectionPanel/Grid", "UIGrid" },
		new[] { "UserAvatarSelectionPanel", "UserAvatarSelectionPanel", "avatarbutton=Prefabs/AvatarButton", "buttonContainer=UserAvatarSelectionPanel/Grid",
			"arrows=UserAvatarSelectionPanel/ArrowLeft,UserAvatarSelectionPanel/ArrowRight" },
		new[] { "UserCastleSelectionPanel/Grid", "UIGrid" },
		new[] { "UserCastleSelectionPanel", "UserCastleSelectionPanel", "castleButton=Prefabs/AvatarButton", "buttonContainer=UserCastleSelectionPanel/Grid" },
	};

	static readonly System.Collections.Generic.Dictionary<string, GameObject> parts = new System.Collections.Generic.Dictionary<string, GameObject>();

	static GameObject Part(string path)
	{
		GameObject go;
		if (parts.TryGetValue(path, out go) && go) return go;
		int slash = path.LastIndexOf('/');
		go = slash < 0 ? GameObject.Find(path) : null;
		if (go == null)
		{
			go = new GameObject(path.Substring(slash + 1));
			if (slash >= 0) go.transform.parent = Part(path.Substring(0, slash)).transform;
			if (path == "Prefabs") go.SetActive(false);
		}
		return parts[path] = go;
	}

	static object Value(string s, Type t)
	{
		if (t.IsArray)
		{
			string[] items = s.Split(',');
			Array a = Array.CreateInstance(t.GetElementType(), items.Length);
			for (int i = 0; i < items.Length; i++) a.SetValue(Value(items[i], t.GetElementType()), i);
			return a;
		}
		if (t.IsEnum) return Enum.Parse(t, s);
		if (!typeof(UnityEngine.Object).IsAssignableFrom(t)) return Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
		string root = s.Split('/')[0];
		GameObject go = parts.ContainsKey(s) || parts.ContainsKey(root) || GameObject.Find(root) != null ? Part(s) : null;
		if (go == null) return Resources.Load(s, t);
		return t == typeof(GameObject) ? go : (object)(go.GetComponent(t) ?? go.AddComponent(t));
	}

	static void BuildParts()
	{
		parts.Clear();
		foreach (string[] p in Parts)
		{
			GameObject go = Part(p[0]);
			Type t = Find(p[1]);
			Component c = go.GetComponent(t) ?? go.AddComponent(t);
			foreach (string v in p.Skip(2))
			{
				int eq = v.IndexOf('=');
				FieldInfo f = t.GetField(v.Substring(0, eq), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				f.SetValue(c, Value(v.Substring(eq + 1), f.FieldType));
			}
		}
		foreach (string[] p in Parts.Where(p => p[0].StartsWith("Prefabs/")))
		{
			Component c = Part(p[0]).GetComponent(Find(p[1]));
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.GetValue(c) != null || !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) || f.IsDefined(typeof(HideInInspector), false) || f.FieldType.IsAbstract) continue;
				GameObject child = Part(p[0] + "/" + f.Name);
				f.SetValue(c, f.FieldType == typeof(GameObject) ? child : (object)(child.GetComponent(f.FieldType) ?? child.AddComponent(f.FieldType)));
			}
		}
	}

	static readonly Assembly[] Assemblies = { typeof(InitialLoadScene).Assembly, typeof(GameObject).Assembly };

	static Type Find(string name)
	{
		return Assemblies.Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name)).FirstOrDefault(t => t != null && typeof(Component).IsAssignableFrom(t));
	}

	static GameObject Build(string objectName, params string[] types)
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
		return go;
	}

	public static void RegisterScenes()
	{
		EngineHost.Scenes["LoadGame"] = () =>
		{
			Console.WriteLine("host: building scene LoadGame");
			GameObject cam = new GameObject("Main Camera");
			cam.AddComponent<Camera>();
			cam.tag = "MainCamera";
			GameObject managers = null;
			foreach (string[] o in LoadGame)
			{
				GameObject go = Build(o[0], o.Skip(1).ToArray());
				if (o[0] == "Managers") managers = go;
			}
			// GameServicesManager's own dialog for the cloud-save question, asked before GameNew (and its
			// load panel) exists, so it shows without the menus' fade; a child of the managers, kept with them.
			GameObject dialog = Build("CloudSaveDialog", "NewGenericDialog");
			dialog.transform.parent = managers.transform;
			dialog.GetComponent<NewGenericDialog>().UseFadeTransition = false;
			// The sound manager's volumes as the scene sets them: full scale for every kind of sound.
			SoundManager sound = GameObject.Find("Persist").GetComponent<SoundManager>();
			sound.volumeScalingFactor = sound.voVolume = sound.environmentVolume = sound.gameVolume = sound.guiVolume = sound.musicSoundVolume = 1f;
			// Its sources for the runner's ring pickups.
			sound.ringAudioSources = new[] { new GameObject("RingSound").AddComponent<AudioSource>(), new GameObject("RingSound").AddComponent<AudioSource>() };
			foreach (AudioSource ring in sound.ringAudioSources) ring.transform.parent = sound.transform;
			// It holds no music source until it makes one (a gone object stands for the scene's None).
			sound.currentMusicSource = new GameObject("None").AddComponent<AudioSource>();
			UnityEngine.Object.DestroyImmediate(sound.currentMusicSource.gameObject);
		};
		EngineHost.Scenes["GameNew"] = () =>
		{
			Console.WriteLine("host: building scene GameNew");
			foreach (string name in GameNew) Build(name, name);
			Build("VersionNo", "UILabel", "VersionNo");
			// The runner's HUD holds no start area here (a gone object stands for the scene's None), so it starts no run.
			GameHud hud = GameObject.Find("GameHud").GetComponent<GameHud>();
			hud.startArea = new GameObject("None");
			UnityEngine.Object.DestroyImmediate(hud.startArea);
			Build("SpinnerMenu", "SpinnerManager", "SpinnerHandler", "ConsumableRinger", "ReelSet", "SpinToWinLights");
			// The spinner's reel set holds its three reels.
			ReelSet reels = GameObject.Find("SpinnerMenu").GetComponent<ReelSet>();
			reels.leftReel = NGUITools.AddChild(reels.gameObject, (GameObject)Resources.Load("Reel")).GetComponent<Reel>();
			reels.midReel = NGUITools.AddChild(reels.gameObject, (GameObject)Resources.Load("Reel")).GetComponent<Reel>();
			reels.rightReel = NGUITools.AddChild(reels.gameObject, (GameObject)Resources.Load("Reel")).GetComponent<Reel>();
			// Its wild-card symbol.
			SpinnerManager spinner = reels.GetComponent<SpinnerManager>();
			spinner.wildCard = (ReelSymbol)Resources.Load("Symbols/Wild", typeof(ReelSymbol));
			// Objects whose scripts show and hide their first child.
			foreach (string name in new[] { "FreeGemButtonControl", "GuiMenuOKCancel" })
			{
				new GameObject("Content").transform.parent = Build(name, name).transform;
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
			// The daily reward panel's five boxes.
			DailyRewardPanel daily = GameObject.Find("DailyRewardPanel").GetComponent<DailyRewardPanel>();
			daily.rewardBoxes = new ToggleButton[5];
			for (int i = 0; i < daily.rewardBoxes.Length; i++) daily.rewardBoxes[i] = new GameObject("RewardBox" + i).AddComponent<ToggleButton>();
			// The older menus that MenuManager switches between: one object a menu, with its view (GuiMenuGameList, not
			// the main menu, for the game list), unless the scene holds one already (menus of one type each get their own:
			// the scene parts below go onto them by name).
			MenuManager menus = GameObject.Find("MenuManager").GetComponent<MenuManager>();
			foreach (FieldInfo f in typeof(MenuManager).GetFields().Where(f => typeof(IMenuHandler).IsAssignableFrom(f.FieldType) && typeof(Component).IsAssignableFrom(f.FieldType)))
			{
				Component held = (Component)UnityEngine.Object.FindObjectOfType(f.FieldType);
				if (held != null && typeof(MenuManager).GetField(held.name) == null) continue;
				Component menu = new GameObject(f.Name).AddComponent(f.FieldType);
				f.SetValue(menus, menu);
				FieldInfo view = f.FieldType.GetField("view");
				Type kind = view == null ? null : Assemblies[0].GetTypes().Where(t => view.FieldType.IsAssignableFrom(t) && !t.IsAbstract).OrderByDescending(t => t.Name).FirstOrDefault();
				if (kind != null) view.SetValue(menu, new GameObject(f.Name + "View").AddComponent(kind));
			}
			Runner();
			BuildParts();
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

	// The runner's world as its scene holds it: the rider (controls, collider, ring pickup), the chaser with its
	// meter, the tile generator and its pools, the start road, the power-ups, camera arm, intro, pause and game over
	// screen; the tile prefabs (a straight, an obstacle's barricade, the finish line, a ring group) under "Prefabs".
	static void Runner()
	{
		foreach (string[] o in new[] { new[] { "Player", "PlayerController", "InputHandler", "BoxCollider", "Rigidbody", "RingCollect" },
			new[] { "Chaser", "Animation", "Chaser" }, new[] { "ChaseMeter", "ChaseMeter" }, new[] { "RunnerTiles", "TileGenerator", "TilePoolManager", "TileWeightManager", "WeightingProfiler" },
			new[] { "PowerupManager", "PowerupManager" }, new[] { "CameraArm", "CameraArm" }, new[] { "OpeningAnimation", "OpeningAnimation" },
			new[] { "PauseHandler", "PauseHandler" }, new[] { "PauseMenu", "GuiPauseMenu" }, new[] { "GameOverScript", "GameOverScript" }, new[] { "BendShaderManager", "BendShaderManager" },
			new[] { "FetchTiles", "FetchTiles" }, new[] { "FetchTileWeights", "FetchTileWeights" }, new[] { "Tombstone", "MeshRenderer", "Tombstone" } }) Build(o[0], o.Skip(1).ToArray());
		foreach (ObjectFinder.ObjectName n in new[] { ObjectFinder.ObjectName.Pool, ObjectFinder.ObjectName.AccessoryPool, ObjectFinder.ObjectName.Tiles,
			ObjectFinder.ObjectName.TutorialTriggers, ObjectFinder.ObjectName.RingDestination }) new GameObject(n.ToString()).AddComponent<ObjectFinder>().myKey = n;
		PlayerController player = GameObject.Find("Player").GetComponent<PlayerController>();
		player.startSpeed = 12.8f;
		player.trackLength = 1200f;
		player.GetComponent<Rigidbody>().isKinematic = true;
		player.GetComponent<BoxCollider>().center = new Vector3(0f, 1.4f, 0f);
		player.fenceImpact = new[] { Clip("Sounds/Game/Fence1"), Clip("Sounds/Game/Fence2") };
		player.treeHitSounds = new[] { Clip("Sounds/Game/Tree") };
		player.magnetParticles = new[] { new GameObject("Magnet").AddComponent<ParticleSystem>(), new GameObject("Magnet").AddComponent<ParticleSystem>() };
		player.blobShadowProjector = new GameObject("BlobShadow").AddComponent<MeshRenderer>().transform;
		player.boostSpeedGlow = new GameObject("SpeedGlow").AddComponent<SpeedGlow>();
		player.boostSpeedGlow.gameObject.AddComponent<MeshRenderer>();
		Chaser chaser = GameObject.Find("Chaser").GetComponent<Chaser>();
		foreach (string clip in new[] { "run", "intro", "jump", "slide", "tackle" }) chaser.GetComponent<Animation>().AddClip(new AnimationClip { name = clip }, clip);
		// The chase meter's face groups: the chaser's and the rider's.
		player.myFaceGroup = new GameObject("FaceGroup").AddComponent<ChaseMeterFaceGroup>();
		player.myFaceGroup.transform.parent = Part("Prefabs").transform;
		chaser.faceGroupPrefab = player.myFaceGroup.gameObject;
		OpeningAnimation intro = GameObject.Find("OpeningAnimation").GetComponent<OpeningAnimation>();
		intro.mainCam = GameObject.Find("CameraArm").GetComponent<CameraArm>().myCamera = new GameObject("RunnerCamera").AddComponent<Camera>().transform;
		intro.snowMusic = new[] { Clip("Sounds/Music/Snow") };
		// The road: six start tiles ten apart, the second tile's spot, and the prefabs the pools copy.
		DisableStart start = GameObject.Find("DisableStart").GetComponent<DisableStart>();
		start.startPathTiles = new Tile[6];
		for (int i = 0; i < 6; i++)
		{
			start.startPathTiles[i] = RoadTile("Start" + i, start.transform, Tile.TileType.Straight, null);
			start.startPathTiles[i].transform.position = new Vector3(0f, 0f, 10f * i);
			start.startPathTiles[i].startTile = true;
		}
		start.secondTile = start.startPathTiles[1].transform;
		TileGenerator tiles = GameObject.Find("RunnerTiles").GetComponent<TileGenerator>();
		tiles.startTileGroup = start.transform;
		tiles.poolGameObject = GameObject.Find("Pool").transform;
		tiles.tiles = GameObject.Find("Tiles").transform;
		tiles.tutorialTriggers = GameObject.Find("TutorialTriggers").transform;
		tiles.tombstone = GameObject.Find("Tombstone").GetComponent<Tombstone>();
		tiles.tombstone.myRenderer = tiles.tombstone.GetComponent<MeshRenderer>();
		TilePoolManager pools = tiles.GetComponent<TilePoolManager>();
		Transform prefabs = Part("Prefabs").transform;
		pools.roadPaths = new System.Collections.Generic.List<Tile> { RoadTile("Straight", prefabs, Tile.TileType.Straight, null), RoadTile("Finish", prefabs, Tile.TileType.FinishLine, "FinishLine") };
		// The accessories the tile table names, on the road's obstacle tiles: trees, fences and mega coins.
		pools.roadAccessories = new System.Collections.Generic.List<TileAccessory>();
		foreach (string a in new[] { "Tree", "TreeFat", "TreeSmall", "ShortFence", "MegaCoinGround", "MegaCoinAir" })
		{
			TileAccessory accessory = Collide(new GameObject(a), prefabs, a.StartsWith("Tree") ? "Tree" : a.StartsWith("MegaCoin") ? "MegaCoin" : "Barricade", a.StartsWith("MegaCoin")).AddComponent<TileAccessory>();
			accessory.goesOnTileType = Tile.TileType.StumbleCenter;
			accessory.numberToPool = 6;
			pools.roadAccessories.Add(accessory);
		}
		pools.ringGroupPrefab = new GameObject("Rings").AddComponent<RingGroup>();
		pools.ringGroupPrefab.transform.parent = prefabs;
		for (int i = 0; i < 5; i++)
		{
			GameObject ring = Collide(new GameObject("Ring"), pools.ringGroupPrefab.transform, "Ring", true);
			ring.transform.localPosition = new Vector3(2f * i - 4f, 0f, 0f);
			ring.AddComponent<MeshFilter>();
			ring.AddComponent<Ring>();
		}
	}

	// A road tile ten long with its ways on, and a collider child of the given tag (the finish line) if any; the
	// references it leaves empty hold a gone object (the scene's None), but for the rings' spawn point.
	static Tile RoadTile(string name, Transform parent, Tile.TileType type, string tag)
	{
		Tile t = new GameObject(name).AddComponent<Tile>();
		foreach (FieldInfo f in typeof(Tile).GetFields().Where(f => typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(Transform) && !f.FieldType.IsAbstract))
		{
			Component none = new GameObject("None").AddComponent(f.FieldType);
			f.SetValue(t, none);
			UnityEngine.Object.DestroyImmediate(none.gameObject);
		}
		t.transform.parent = parent;
		t.myType = t.currentType = type;
		t.pathTile = t.exitBack = t.exitForward = true;
		t.numberToAddToPool = 8;
		if (tag != null) Collide(new GameObject(tag), t.transform, tag, false);
		return t;
	}

	static AudioClip Clip(string path)
	{
		return (AudioClip)Resources.Load(path, typeof(AudioClip));
	}

	static GameObject Collide(GameObject go, Transform parent, string tag, bool trigger)
	{
		go.transform.parent = parent;
		go.tag = tag;
		go.AddComponent<MeshRenderer>();
		go.AddComponent<BoxCollider>().isTrigger = trigger;
		return go;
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

	static void SetField(GameObject go, string name, string value)
	{
		foreach (Component c in go.GetComponents<Component>())
		{
			FieldInfo f = c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f == null) continue;
			f.SetValue(c, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, value) : Convert.ChangeType(value, f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
			return;
		}
		Console.WriteLine("host: no field " + name + " on " + go.name);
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
		GameObject go = GameObject.Find(target.Split('#')[0]);
		if (go != null && target.Contains("#"))
		{
			// The n-th child of an object whose children share a name (copies of one prefab).
			int n = int.Parse(target.Split('#')[1]);
			go = n < go.transform.childCount ? go.transform.GetChild(n).gameObject : null;
		}
		else if (go == null)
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
		if (!Reachable(go))
		{
			Console.WriteLine("host: " + target + " is out of a finger's reach");
			return;
		}
		go.SendMessage(message, Argument(arg), SendMessageOptions.DontRequireReceiver);
	}

	// A tap finds an object that has a collider only while the collider is on and has a size, as the
	// touch screen's ray does (a played card's view shrinks to nothing).
	public static bool Reachable(GameObject go)
	{
		Collider c = go.GetComponent<Collider>();
		return c == null || c.enabled && go.transform.lossyScale != Vector3.zero;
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
					// One object named after the first type, carrying every type named; field=value words
					// give its components' serialized values, as the scene would.
					string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray();
					string[] types = words.Where(x => !x.Contains("=")).ToArray();
					if (types.Length == 0) break;
					EngineHost.Build(() =>
					{
						GameObject made = Build(types[0], types);
						if (made != null) foreach (string x in words.Where(x => x.Contains("="))) SetField(made, x.Substring(0, x.IndexOf('=')), x.Substring(x.IndexOf('=') + 1));
					});
					break;
				case "frames": EngineHost.Frames(w.Length > 1 ? int.Parse(w[1]) : 1); break;
				case "key": Input.HostKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); EngineHost.Frame(); break;
				case "wait": System.Threading.Thread.Sleep((int)(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture) * 1000)); EngineHost.Frame(); break;
				case "pause": EngineHost.Pause(w.Length < 2 || w[1] != "false"); EngineHost.Frame(); break;
				case "quit": return Close();
				default: Console.WriteLine("host: commands are send, add, frames, wait, key, pause, quit"); break;
			}
		}
		EngineHost.Frames(300);
		return Close();
	}

	// A phone that closes the app pauses it first; then the servers stop.
	static int Close()
	{
		EngineHost.Pause(true);
		EngineHost.Quit();
		Servers.Stop();
		return 0;
	}
}
