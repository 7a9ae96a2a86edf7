/// <summary>
/// Resource paths and sprite names used across the game: click, victory, defeat, level-up, coin,
/// error, card, tower, deselect, close and toss sounds, the expand and minimize sprites, and the
/// tower prefab folder. Each path is given relative to a Resources folder.
/// </summary>
public static class ResourceKeys
{
	
	public static string Sound_Click = "Sounds/Arcomage/ui_tap";
	
	
	public static string Sound_Victory = "Sounds/Arcomage/gameOver_Victory2";
	
	
	public static string Sound_Defeat = "Sounds/Arcomage/gameOver_Lose";
	
	
	public static string Sound_LevelUp = "Sounds/Arcomage/levelUp";
	
	
	public static string Sound_Coins = "Sounds/Arcomage/coins_01";
	
	
	public static string Sound_Error = "Sounds/Arcomage/buzzer";
	
	
	public static string Sound_Card = "Sounds/Arcomage/card";
	
	
	public static string Sound_TowerGain = "Sounds/Arcomage/towerwallgain";
	
	
	public static string Sound_Deselect = "Sounds/GUI/SndGUI_Deselect";
	
	
	public static string Sound_Close = "Sounds/GUI/SndGUI_mission_close";
	
	
	public static string Sound_Toss = "Sounds/GUI/s_toss_slow1";
	
	
	public static string Sprite_Expand = "enlarge-stylized";
	
	
	public static string Sprite_Minimize = "enlarge-stylized-minus";
	
	
	public static string Prefab_Tower = "Art/CastlePrefab/";
}
