/*
 * Declares the contract OfferwallManager drives: a platform check, Initialize after Manager is
 * set, offer availability, showing and currency checks.
 */
using UnityEngine;

public abstract class OfferwallProvider : MonoBehaviour {
	
	public OfferwallManager Manager {
		set { offerwallManager = value; }
	}
	
	protected OfferwallManager offerwallManager;
	
	public abstract bool SupportsPlatform(RuntimePlatform platform);
	public abstract void Initialize();
	
	public abstract bool HasOffers();
	public abstract void ShowOfferwall();
	
	public abstract void CheckForNewCurrency();
}
