/*
 * One ad network's interstitials: set up, request one, ask whether one is ready and show it.
 * ShowInterstitial answers whether an ad was shown.
 */
public interface IBrinerexInterstitialImpl
{
	void DoInitialization();
	void RequestInterstitial();
	bool HasInterstitial();
	bool ShowInterstitial();
}
