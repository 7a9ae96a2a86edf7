/*
 * Names of the values the game keeps in KeychainPrefs / PlayerPrefs. Some keys are also written or
 * read under another class's constant and so carry the same text: USER_NAME_KEY and
 * USER_AVATARID_KEY are SinglePlayerConstants.CURRENT_PLAYER_NAME and CURRENT_PLAYER_AVATAR,
 * NOADS_PURCHASED is InventoryManager's no-ads key. Keys ending in _ or used with "+" get a
 * suffix (a deck name, a world index, an avatar name).
 */
public static class DataKeys
{
	/// <summary>
	/// These texts are the names under which values are stored on the device. Changing any of them
	/// here, or below, leaves the value saved under the old text unread for existing players.
	/// </summary>
	public const string USER_NAME_KEY = "Castlewars_User_PlayerName";
	public const string USER_AVATARID_KEY = "Castlewars_User_AvatarID";
	public const string USER_CASTLEATLAS = "Castlewars_User_CastleAtlas";

	/// <summary>
	/// LEVEL_KEY holds the player's level as an int. GameConstants.MenuButtonLocked reads it with a
	/// default of 1, so a player with no stored level sees every button that needs level 2 or more
	/// as locked.
	/// </summary>
	public const string LEVEL_KEY = "Castlewars_CurrentPlayerLevel";
	public const string XP_KEY = "Castlewars_CurrentPlayerExp";
	public const string XP_TO_LEVELUP_KEY = "Castlewars_CurrentPlayerExpToLevel";

	/// <summary>
	/// DeckEditor sets DECK_EDITED plus a deck name to 1 after writing that deck's file. When the
	/// key exists, the deck is read from the persistent data folder; when it doesn't, the deck
	/// comes from the shipped decks under StreamingAssets.
	/// </summary>
	public const string DECK_EDITED = "Castlewars_DeckEdited_";
	/// <summary>
	/// Discovered_Cards_Key is a count and Discovered_Cards_String_Key a space-separated list of
	/// names. DeckEditor raises both together, one per newly listed name, so the two must stay in
	/// step.
	/// </summary>
	public const string Discovered_Cards_Key = "Castlewars_CurrentCardsDiscovered";
	public const string Discovered_Cards_String_Key = "Castlewars_DiscoveredCardNames";
	/// <summary>
	/// GameConstants.HasNewCards treats any non-empty string under NEW_CARDS_KEY as new cards
	/// waiting, whatever the text is.
	/// </summary>
	public const string NEW_CARDS_KEY = "Castlewars_NewCards";

	public const string CURRENT_SINGLEPLAYER_WORLD = "Castlewars_CurrentSinglePlayerWorld";
	public const string CURRENT_SINGLEPLAYER_LEVEL = "Castlewars_CurrentSinglePlayerLevel";
	public const string CURRENT_OPPONENT_NAME = "Castlewars_CurrentOpponentName";
	public const string CURRENT_OPPONENT_AVATAR = "Castlewars_CurrentOpponentAvatar";
	public const string CURRENT_OPPONENT_CASTLEATLAS = "Castlewars_CurrentOpponentCastleAtlas";
	public const string CURRENT_OPPONENT_DIFFICULTY = "Castlewars_CurrentOpponentDifficulty";
	public const string CURRENT_OPPONENT_REWARD = "Castlewars_CurrentOpponentReward";
	public const string CURRENT_OPPONENT_STARS = "Castlewars_CurrentOpponentStars";
	public const string LAST_WORLD_FOUGHT = "Castlewars_LastWorldFought";
	public const string LAST_ENEMY_FOUGHT = "Castlewars_LastEnemyFought";
	public const string REWARD_EARNED = "Castlewars_RewardEarned";
	public const string VISITED_WORLD = "Castlewars_VisitedWorld_";
	public const string ISLAND_UNLOCK_MESSAGE = "Castlewars_IslandUnlockMessage_";
	public const string HAS_VIEWED_UNLOCK_WORLD = "Castlewars_ViewedUnlockWorld_";
	public const string HAS_VIEWED_BOSS_CASTLE_UNLOCK = "Castlewars_ViewedBossCastleUnlock_";
	public const string NEW_AVATAR_WAITING = "Castlewars_NewAvatarWaiting";
	public const string NEW_CASTLE_WAITING = "Castlewars_NewCastleWaiting";
	public const string VIEWED_AVATAR_ = "Castlewars_ViewedAvatar_";

	public const string ARENA_HAS_VISITED_KEY = "Castlewars_ArenaVisited";
	public const string ARENA_CURENERGY_KEY = "Castlewars_ArenaCurrentEnergy";
	public const string ARENA_MAXENERGY_KEY = "Castlewars_ArenaMaxEnergy";
	public const string ARENA_LASTFILLTIME_KEY = "Castlewars_ArenaLastFillTime";
	public const string ARENA_MEDALS_KEY = "Castlewars_ArenaMedals";
	public const string ARENA_LAST_RANK_KEY = "Castlewars_ArenaLastRank";
	public const string ARENA_LAST_RANK_AWARDED_KEY = "Castlewars_ArenaLastRankAwarded";

	public const string DAILYREWARD_CURRENTREWARD_KEY = "Castlewars_DailyRewardCurrent";
	public const string DAILYREWARD_LASTTIMECOLLECTED_KEY = "Castlewars_DailyRewardLastCollected";
	public const string DAILYREWARD_GAMEWASARENAGAME_KEY = "Castlewars_DailyRewardArenaGame";

	public const string IS_TRACKING_DAY = "Castlewars_IsTrackingDay";
	public const string LAST_DAY_LOGGED = "Castlewars_LastDayLogged";
	public const string PLAYED_A_MATCH = "Castlewars_PlayedAMatch";
	public const string DAILY_ADVENTURE_WINS = "Castlewars_DailyAdventureWins";
	public const string DAILY_ARENA_WINS = "Castlewars_DailyArenaWins";
	public const string DAILY_MATCH_COMPLETE = "Castlewars_DailyMatchComplete";

	public const string TUTORIAL_MAIN_STARTED = "Castlewars_TutorialMainStarted";
	public const string TUTORIAL_MAIN_STEP = "Castlewars_TutorialMainStep";
	public const string TUTORIAL_MAIN_FINISHED = "Castlewars_TutorialMainFinished";
	public const string TUTORIAL_ARENA_STARTED = "Castlewars_TutorialArenaStarted";
	public const string TUTORIAL_ARENA_STEP = "Castlewars_TutorialArenaStep";
	public const string TUTORIAL_ARENA_FINISHED = "Castlewars_TutorialArenaFinished";
	public const string FIRST_PLAY_EVER = "Castlewars_FirstPlayEver";

	/// <summary>
	/// The only key here without the Castlewars_ prefix, so a search for keys by that prefix does
	/// not find it.
	/// </summary>
	public const string NOADS_PURCHASED = "NoAdsPurcashed";
	public const string BUNDLE_PURCHASED = "Castlewars_BundlePurchased";
	public const string INGAMESPEED_KEY = "Castlewars_InGameSpeed";
	public const string PREVIOUS_SMART_MESSAGE = "Castlewars_PreviousSmartMessage";

	// Event keys: the eventKey of a community event as the game server names it.
	public const string EVENT_ARENA_ID = "arena";
	public const string EVENT_BATTLE_ID = "battle";
	public const string EVENT_DUST_ID = "dust";
}
