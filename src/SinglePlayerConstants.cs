/*
 * Shared static values for single-player play: storage key names and key suffixes, island and
 * avatar name tables, star targets, drop rate and energy tuning. It also holds two mutable fields
 * for the current game result and turn. The energy manager reads energyMax, energyTweakAmount and
 * energyRefillRate. The level inspector indexes SINGLEPLAYER_AVATAR_KEYS and
 * SINGLEPLAYER_ISLAND_KEYS. Apart from the four const strings, every field is static but not
 * readonly, so any code can reassign it at runtime.
 */
using UnityEngine;

public static class SinglePlayerConstants{
	public const string ADVENTUREGAMECOUNTER_NAME = "adventureGameCounter";
	public const string ADVENTURELEVELCOUNTER_NAME = "adventureGameCounter";
	public const string FACEBOOKGAMECOUNTER_NAME = "facebookGameCounter";
	public const string EMAILGAMECOUNTER_NAME = "emailGameCounter";
	
	public static string SINGLE_PLAYER_GAME_KEY = "SerializedData1";
	
	public static string PRACTICE_GAME_KEY = "SerializedData2";
	
	public static string ARENA_GAME_KEY = "SerializedData3";
	
	public static string CHALLENGE_GAME_KEY = "SerializedData4";
	
	
	public static string CURRENT_PLAYER_NAME = "Castlewars_User_PlayerName";
	public static string CURRENT_PLAYER_AVATAR = "Castlewars_User_AvatarID";
	public static string CURRENT_ADVENTURE_WINS = "Castlewars_CurrentAdventureWins";
	public static string CURRENT_ARENA_WINS = "Castlewars_CurrentArenaWins";
	public static string CURRENT_CARDS_DISCOVERED = "Castlewars_CurrentCardsDiscovered";
	public static string CURRENT_PLAYER_LEVEL = "Castlewars_CurrentPlayerLevel";
	public static string CURRENT_PLAYER_EXP = "Castlewars_CurrentPlayerExp";
	public static string CURRENT_PLAYER_COINS = "CASTLEWARS_CurrencyVal_Coins";
	public static string CURRENT_PLAYER_GEMS = "CASTLEWARS_CurrencyVal_Gems";
		
	
	public static string SINGLEPLAYER_WORLD = "Castlewars_SinglePlayer_World";
	/// <summary>
	/// These suffix pieces are appended to a world key to build per-level storage keys, so changing
	/// any string leaves values already saved under the old key unreachable.
	/// </summary>
	public static string _MAXLEVEL = "_MaxLevel";
	public static string _STARS_APPEND_LEVEL = "_Stars_Level_";
	public static string _ENERGYCOST_APPEND_LEVEL = "_EnergyCost_Level_";
	public static string _GOTTENREWARD_APPEND_LEVEL = "_RewardWon_Level_";
	public static string _UNLOCKEDREWARD_APPEND_LEVEL = "_RewardUnlocked_Level_";
	public static string _RECHECK_GAVEREWARDS = "_RecheckRewards";
	public static string SINGLEPLAYER_WONGAME = "CastleWars_SinglePlayer_WonGame";
	
	public static string SINGLEPLAYER_NONCARDWIN = "CastleWars_NonCardWinInARow";
	public static string SINGLEPLAYER_AWARDEDSPECIALCARD = "CastleWars_AwardedSpecialCard";
	
	/// <summary>
	/// One entry per island in world order; the level inspector loads castle art by world index
	/// from here, so a world index must stay below five.
	/// </summary>
	public static string[] SINGLEPLAYER_ISLAND_KEYS = new string[]{"Goblin", "Dwarf", "Orc", "Sand", "Book"};
	
	/// <summary>
	/// Laid out five names per row; the level inspector reads it at world *
	/// GameConstants.TotalNumberOfSinglePlayerWorlds + level, adding 1 for opponent unlocks, so
	/// reordering entries changes which art is shown.
	/// </summary>
	public static string[] SINGLEPLAYER_AVATAR_KEYS = new string[]{
		"Goblin_01","Goblin_02","Goblin_03","Goblin_04","Goblin_Wizard",
		"Dwarf_01","Dwarf_02","Dwarf_03","Dwarf_04","Goblin_King",
		"Bassist","Keyboardist","Guitarist","Singer","Drummer",
		"Sheep_01","Sheep_02","Wolf","Golem","Time_Wizard",
		"Spade","Club","Heart","Diamond","Owl"
		};
		
	public static int[] STARTARGET_NEXTISLAND = new int[]{0,10,20,40,60};
	
	public static float CARD_DROPRATE = 0.10f;
	
	public static string LIFE_HIGHEST_SCORE_ROUND_KEY = "lifeHighScoreRound";
	public static string LIFE_HIGHEST_SCORE_KEY = "lifeHighScore";
	public static string LIFE_FRIENDS_PLAYED_KEY = "lifeFriendsPlayed";
	
	
	/// <summary>
	/// energyMax seeds the stored maximum only when none is saved, and the energy manager's
	/// one-time tweak then adds energyTweakAmount, so a fresh install ends with a maximum of 10.
	/// </summary>
	public static int energyMax = 5;
	public static int energyTweakAmount = 5;
	/// <summary>
	/// Seconds per energy point: FillRate becomes 1/600 point per second, so one point takes ten
	/// minutes.
	/// </summary>
	public static float energyRefillRate = 600;
	public static float mulitplayerMatchCompletionEnergyAward = 3;
	
	
	/// <summary>
	/// Both start at NA and, being static and writable, hold shared game state rather than tuning.
	/// </summary>
	public static GameOverConditions CurrentVictoryStatus = GameOverConditions.NA;
	public static Turn CurrentTurnPlayer = Turn.NA;
}
