// Stand-in for the AdColony SDK: no fill, no zone ever has a video and a V4VC show answers OnV4VCResult with failure.
using UnityEngine;

public enum ADCVideoZoneType
{
	None,
	Interstitial,
	V4VC
}

public static class AdColony
{
	public delegate void V4VCResultDelegate(bool success, string name, int amount);

	public static event V4VCResultDelegate OnV4VCResult;

	public static void Configure(string appVersion, string appId, params string[] zoneIds)
	{
		Debug.Log("AdColony: configured app " + appId + " with " + zoneIds.Length + " zone(s)");
	}

	public static bool IsVideoAvailable(string zoneId)
	{
		return false;
	}

	public static bool IsV4VCAvailable(string zoneId)
	{
		return false;
	}

	public static bool ShowV4VC(bool popupResult)
	{
		Debug.Log("AdColony: no V4VC video to show");
		SdkDispatch.Later(() =>
		{
			if (OnV4VCResult != null)
			{
				OnV4VCResult(false, string.Empty, 0);
			}
		});
		return false;
	}
}
