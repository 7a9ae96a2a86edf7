using UnityEngine;

public class GamePlatform : MonoBehaviour
{
	public static string app_platform = "Google";
	public const string bundle_id = "com.brinerex.CardGameFree"; // The set bundle ID we want to verify against
	

	public const string playhaven_app = ""; // playhaven app key
	public const string playhaven_secret = ""; // playhaven secret key
}
