/*
 * Fixed values of the card game: stored deck names, world and enemy counts, the level cap and the
 * levels at which the main-menu buttons unlock, refill costs, arena start values, card award
 * chances, menu colours, texture folders in Resources, the default profile and the settings keys.
 * app_platform is GamePlatform.app_platform read under this name.
 */
using UnityEngine;

public static class GameConstants
{
	public const string MainUserDeckName = "default";
	public const string MainUserCollectionName = "collection";

	public const int TotalNumberOfSinglePlayerWorlds = 5;
	public const int TotalNumberOfEnemiesPerWorld = 5;
	public const int levelCap = 50;

	public const int energyRefillCost = 10;
	public const int runeRefillCost = 10;
	public const int arenaMaxEnergy = 5;
	public const float arenaEnergyRefillRate = 3600f;

	public const int arenaStartingCastle = 20;
	public const int arenaStartingWall = 10;
	public const int arenaStartingGems = 5;
	public const int arenaStartingMagic = 2;

	// Cumulative chances indexed by CardRarity: a roll at or below [3] gives Epic, at or below [2]
	// Rare, at or below [1] Uncommon, else Common.
	public static float[] awardChancesBasic = new float[] { 1f, 0.5f, 0.2f, 0.05f };
	public static float[] awardChancesRare = new float[] { 1f, 0.6f, 0.3f, 0.1f };

	public static Color nextColor = Color.white;
	public static Color lockColor = new Color(0.4f, 0.4f, 0.4f, 1f);
	public static Color darkColor = new Color(0.2f, 0.2f, 0.2f, 1f);
	public static Vector3 xVector = new Vector3(1f, 0f, 0f);
	public static Vector3 yVector = new Vector3(0f, 1f, 0f);
	public static Vector3 zVector = new Vector3(0f, 0f, 1f);

	public const string avatarTextureStoragePath = "Avatars/";
	public const string enemyTextureStoragePath = "Avatars/";
	public const string castleTextureStoragePath = "Castles/";

	public const string defaultPlayerName = "Player";
	public const string defaultPlayerAvatar = "Main_Wizard";
	// Compared with the upper-cased name the player types; the tutorial's name field shows "ENTER NAME" until typed into.
	public static string[] illegalNames = new string[] { "ADMIN", "MODERATOR", "PLAYER", "COMPUTER", "ENTER NAME" };

	public const string EVER_FB_CONNECT_PARAM = "Castlewars_EverFbConnected";
	// Fallbacks of the remote settings socialDetails/cwUrl and cwFbIconUrl.
	public const string CW_URL = "http://127.0.0.1/";
	public const string CW_FB_ICON_URL = "http://127.0.0.1/icon.png";
	public const string googlePublicKey = "";

	// Path parts of the remote content files (FetchService).
	public const string bucketFolder = "cardgame";
	public const string versionNumber = "1.0";

	public static bool VERBOSE_DEBUGGING = false;

	public static string app_platform
	{
		get { return GamePlatform.app_platform; }
	}

	public static string app_platform_path
	{
		get { return GamePlatform.app_platform.ToLowerInvariant(); }
	}

	public static int TotalNumberOfCards
	{
		get { return CardUtil.GetCards().Length; }
	}

	public static bool HasNewCards()
	{
		return !string.IsNullOrEmpty(KeychainPrefs.GetString(DataKeys.NEW_CARDS_KEY, string.Empty));
	}

	// Main-menu buttons unlock with the player's level, in the order the menu introduces them.
	public static int MenuButtonRequiredLevel(ButtonTarget target)
	{
		switch (target)
		{
			case ButtonTarget.Store:
				return 2;
			case ButtonTarget.DeckEditor:
				return 3;
			case ButtonTarget.Forge:
				return 4;
			case ButtonTarget.Arena:
			case ButtonTarget.Leaderboard:
				return 5;
			case ButtonTarget.Events:
				return 6;
		}
		return 1;
	}

	public static bool MenuButtonLocked(ButtonTarget target)
	{
		return KeychainPrefs.GetInt(DataKeys.LEVEL_KEY, 1) < MenuButtonRequiredLevel(target);
	}

	public static string MenuButtonLockedName(ButtonTarget target)
	{
		switch (target)
		{
			case ButtonTarget.Adventure:
				return "Adventure";
			case ButtonTarget.DeckEditor:
				return "the Deck Editor";
			case ButtonTarget.Leaderboard:
				return "the Leaderboard";
			case ButtonTarget.Events:
				return "Events";
		}
		return "the " + target;
	}
}
