/*
 * Shared game-wide settings, held as constants and mutable static fields that any script can read
 * or change, plus a helper for the current time in seconds. No instance is ever created, and
 * values such as ring counts, powerup durations and distance thresholds live here instead of on
 * individual components.
 */
using UnityEngine;

public static class GameValues
{
	public enum GameOverAdsPlacement { Never, Before, After };

	/// <summary>
	/// The four tile-side values go up by 90 in the order bottom, right, top, left.
	/// </summary>
	public const int tileBottom = 0;
	public const int tileRight = 90;
	public const int tileTop = 180;
	public const int tileLeft = 270;
	
	public static string app_version = "1.0"; // current version of your app
	
	public static bool adColonyEnabled = true;
	public static Color bronze = new Color (0.7f, 0.4f, 0.2f);
	public static Color silver = new Color (0.9f, 0.9f, 1f);
	public static Color gold = new Color (1f, 0.8f, 0f);
	public static int BRONZE_VALUE = 1;
	public static int SILVER_VALUE = 2;
	public static int GOLD_VALUE = 3;
	public static int BONUS_RING_COUNT = 15;
	public static float VACUUM_DURATION = 10f;
	public static float TRICYCLE_DURATION = 15f;
	public static float SHADOW_DURATION = 10f;
	public static float PELICAN_DISTANCE = 150f;
	public static int INITIAL_DIST_TO_DOUBLE = 1000;
	public static int INITIAL_DIST_TO_TRIPLE = 1500;
	public static int MIN_DIST_TO_DOUBLE = 1000;


	public static float roofFloor = 1.1f;
	public static float roadYardFloor = 0.1f;
	
	public static float timeStepMultiplier = 1f;
	
	public static string isHackedDeviceKey = "SXk223";
	public static bool isHackedDevice = false;
	public static GameOverAdsPlacement adsPlacement = GameOverAdsPlacement.Never;
	
	public static float CurrentUnixTime()
	{
		// Subtracting the 1970-01-01 UTC epoch from UtcNow gives elapsed whole and fractional
		// seconds, which are then narrowed to float.
		System.DateTime minimumTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
		return (float)(System.DateTime.UtcNow- minimumTime).TotalSeconds;			
	}	  
}
