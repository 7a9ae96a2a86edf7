/*
 * The offerwall that OfferwallManager finds among its children on Android: Aarki's, through the
 * AarkiAndroid plugin bridge with the key and placement from ApiKeys.
 */
using UnityEngine;
using Aarki;

public class AarkiOfferwall : OfferwallProvider
{
	public override bool SupportsPlatform(RuntimePlatform platform)
	{
		return platform == RuntimePlatform.Android;
	}

	public override void Initialize()
	{
		AarkiAndroid.registerApp(ApiKeys.Instance.AARKI_CLIENT_SECURITY_KEY_ANDROID);
		AarkiAndroid.enableRewardsCallback();
	}

	public override bool HasOffers()
	{
		return !string.IsNullOrEmpty(ApiKeys.Instance.AARKI_OFFERWALL_PLACEMENT_ID_ANDROID) &&
			Application.internetReachability != NetworkReachability.NotReachable;
	}

	public override void ShowOfferwall()
	{
		AarkiAndroid.showAds(ApiKeys.Instance.AARKI_OFFERWALL_PLACEMENT_ID_ANDROID);
	}

	public override void CheckForNewCurrency()
	{
		// Aarki pushes its rewards through the rewards callback: there is nothing to poll.
	}
}
