using UnityEngine;

public abstract class GameOverAdProvider : MonoBehaviour {
	
	public abstract string GetAdTag();
	// Requests for the ad to be shown. Should return true if it's actually going to show (ie don't return true if the user clicked cancel)
	// Return value is read after this call.
	public abstract bool RunAd(); 
	// Polled to determine what to do after RunAd()
	public abstract AdStatus GetAdStatus();
}
