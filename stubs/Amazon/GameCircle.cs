// Stand-in for Amazon GameCircle (the overlay) and the com.amazon.device.iap namespace, which the game imports but calls nothing from.
using UnityEngine;

public static class GameCircle
{
	public static void showAchievementsOverlay()
	{
		Debug.Log("GameCircle: achievements overlay requested");
	}
}

namespace com.amazon.device.iap
{
	internal static class NamespaceMarker
	{
	}
}
