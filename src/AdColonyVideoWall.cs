/*
 * Wraps AdColony as a rewarded video source and turns each successful reward callback into Bucks
 * through the manager.
 */
using UnityEngine;

public class AdColonyVideoWall : VideoProvider {
	
	string APP_ID {
		get {
			return "YOUR_ADCOLONY_APP_ID";
		}
	}
	
	string ZONE_ID {
		get {
			return "YOUR_ADCOLONY_ZONE_ID";
		}
	}
	
	/// <summary>
	/// Returns false for every platform, so OfferwallManager.Start never registers or initializes
	/// this provider.
	/// </summary>
	public override bool SupportsPlatform(RuntimePlatform platform) {
		return false;
	}
	
	public override void Initialize() {
		AdColony.Configure(TelmeTra.TelmeTraPlatform.getAppVersion(),
		                   APP_ID,
		                   ZONE_ID);
		AdColony.OnV4VCResult += OnV4VCResult;	}
	
	public override bool HasVideos() {
		return AdColony.IsVideoAvailable(ZONE_ID) && AdColony.IsV4VCAvailable(ZONE_ID);
	}
	
	public override void ShowVideo() {
		AdColony.ShowV4VC(false);
	}
	
	private void OnV4VCResult(bool success, string name, int amount){
		// Failed views and zero or negative amounts grant nothing.
		if (success && amount > 0) {
			offerwallManager.GotCurrency( InventoryManager.ComsumableType.Bucks, amount);
		}
	}
}
