/*
 * Keeps one persistent manager for the offerwall and rewarded video providers on its child objects
 * and registers only those that support the running platform. Static Show and GetAvailability
 * forward to that instance, and each Show picks the first ready provider from the order listed in
 * FetchSettings when its enabled flag is set. Providers check for new currency at start, on resume
 * after an offerwall was shown and after a long pause; GotCurrency grants rewards once
 * InventoryManager exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using P31RestKit;

#pragma warning disable 169 //Disable warning for not being used locally (it is used by Native)
public class OfferwallManager : MonoBehaviour {
	private static OfferwallManager sharedInstance;
	private List<OfferwallProvider> offerwallProviders;
	private List<VideoProvider> videoProviders;
	
	public delegate void AvailabilityChangeDelegate(Availability available);
	public static AvailabilityChangeDelegate AvailabilityChanged = delegate {};
	
	private bool showedOfferwall = false; //Also used to determine if we should do a check for new currency or not
	private float? exitTime = null;
	
	public enum Availability{
		None = 0,
		Offerwall = 1,
		Video = 2,
		/// <summary>
		/// These are flag values, so OfferwallAndVideo is 3.
		/// </summary>
		OfferwallAndVideo = Offerwall | Video
	}
	
	/// <summary>
	/// Compares whole values instead of testing bits: Video with OfferType.Offerwall gives false,
	/// and OfferwallAndVideo gives true for either type.
	/// </summary>
	public static bool AvailabilityContainsOfferType(Availability availability, OfferType offerType){
		if(availability == OfferwallManager.Availability.None) return false;
		if(availability == OfferwallManager.Availability.OfferwallAndVideo) return true;
		if(availability == OfferwallManager.Availability.Offerwall && offerType == OfferType.Offerwall) return true;
		if(availability == OfferwallManager.Availability.Video && offerType == OfferType.Video) return true;
		return false;
	}
	
	#pragma warning restore 169
	public enum OfferType{ //Also used by Native
		Offerwall,
		Video
	}
	
	public static Availability GetAvailability(){
		if(sharedInstance == null){
			return Availability.None;
		}
		return sharedInstance.GetAvailabilityStatus();
	}
	
	public static void Show(OfferType offerType){
		if(sharedInstance == null){
			return;
		}
		if(offerType == OfferType.Offerwall){
			sharedInstance.ShowOfferwall();
		} else if(offerType == OfferType.Video){
			sharedInstance.ShowVideo();
		}
	}
	
	public static OfferwallManager Instance {
		get { return sharedInstance; }
	}
	
	// Use this for initialization
	void Awake () {
		// Later copies destroy themselves, so the first instance stays the shared one across scene
		// loads.
		if (sharedInstance != null) {
  			Destroy(this.gameObject);
  			return;
		} else {
    		sharedInstance = this;   
		}
		
		DontDestroyOnLoad(gameObject);
	}
	
	void Start() {
		
		offerwallProviders = new List<OfferwallProvider>();
		
		OfferwallProvider[] providers = GetComponentsInChildren<OfferwallProvider>();
		
		foreach (OfferwallProvider offerwallProvider in providers) {
			
			// Manager is set before Initialize so the reference is ready there; unsupported
			// providers are never initialized or used.
			if (offerwallProvider.SupportsPlatform(Application.platform)) {
				offerwallProvider.Manager = this;
				offerwallProviders.Add(offerwallProvider);
				offerwallProvider.Initialize();
			}			
		}
		
		this.videoProviders = new List<VideoProvider>();
		
		VideoProvider[] videoProviders = GetComponentsInChildren<VideoProvider>();
		
		foreach (VideoProvider videoProvider in videoProviders) {
			
			if (videoProvider.SupportsPlatform(Application.platform)) {
				videoProvider.Manager = this;
				this.videoProviders.Add(videoProvider);
				videoProvider.Initialize();
			}			
		}
		
		FetchSettings.SettingsChangedEvent += RefreshAvailability;
		CheckForNewCurrency();
	}
	
	/// <summary>
	/// Resuming after an offerwall triggers a currency check. The time of each pause is kept, and a
	/// resume more than 900 seconds of real time later counts as a relaunch, for example a pause at
	/// 100 s and a resume at 1100 s.
	/// </summary>
	void OnApplicationPause(bool paused){
		if(!paused && showedOfferwall){
			CheckForNewCurrency();
		}
		
		if(paused){
			exitTime = Time.realtimeSinceStartup;
		} else if(!paused){
			if(exitTime != null && Mathf.Abs(exitTime.Value - Time.realtimeSinceStartup) > 900){
				AppRelaunched();
			}
		}
	}
	
	/// <summary>
	/// Clearing showedOfferwall stops the resume-time currency checks until an offerwall is shown
	/// again.
	/// </summary>
	void AppRelaunched(){
		//Allow spot/video to be shown again
		showedOfferwall = false;
		RefreshAvailability();
		CheckForNewCurrency();
	}
	
	public void ExplicitCheckForNewCurrency(){
		CheckForNewCurrency();
	}
	
	void CheckForNewCurrency() {
		
		foreach (OfferwallProvider provider in offerwallProviders) {		
			provider.CheckForNewCurrency();
		}
	}
	
	/// <summary>
	/// Settings list type names as GetType().ToString() returns them; each name maps to the first
	/// registered provider of that type, and names with no registered provider are skipped.
	/// </summary>
	List<OfferwallProvider> GetOfferwallOrder() {
		FetchSettings fetchSettings = FetchSettings.GetInstance;
		List<string> configString = fetchSettings.GetListSetting(new List<string>(), "Offers", "OfferwallOrder");
		List<OfferwallProvider> order = new List<OfferwallProvider>();
		//iterating pool to compare fetched settings types to our hardcoded pool
		foreach(string type in configString){
			foreach(OfferwallProvider provider in offerwallProviders){
				if(provider.GetType().ToString() == type){
					order.Add (provider);
					break;
				}
			}
		}
		return order;
	}
	
	/// <summary>
	/// Matches videos the same way; a VideoOrder of ["AdColonyVideoWall"] gives an empty list,
	/// because that provider never passes SupportsPlatform.
	/// </summary>
	List<VideoProvider> GetVideoOrder() {
		FetchSettings fetchSettings = FetchSettings.GetInstance;
		List<string> configString = fetchSettings.GetListSetting(new List<string>(), "Offers", "VideoOrder");
		List<VideoProvider> order = new List<VideoProvider>();
		//iterating pool to compare fetched settings types to our hardcoded pool
		foreach(string type in configString){
			foreach(VideoProvider provider in videoProviders){
				if(provider.GetType().ToString() == type){
					order.Add (provider);
					break;
				}
			}
		}
		return order;
	}
	
	
	public void RefreshAvailability(){
		AvailabilityChanged(GetAvailabilityStatus());
	}
	
	/// <summary>
	/// Without network access it reports None before it reads any settings.
	/// </summary>
	public Availability GetAvailabilityStatus(){
		if(Application.internetReachability == NetworkReachability.NotReachable){
			return Availability.None;
		}
		FetchSettings fetchSettings = FetchSettings.GetInstance;
		Availability availability = Availability.None;
		return availability;
	}
	
	public void ShowPHOfferWall(){
	}

	
	/// <summary>
	/// Nothing is shown unless Offers/OfferwallEnabled is true; the first provider with offers is
	/// shown, and showedOfferwall turns on the currency check at resume.
	/// </summary>
	public void ShowOfferwall() {
		FetchSettings fetchSettings = FetchSettings.GetInstance;
		if(!fetchSettings.GetSetting(false, "Offers", "OfferwallEnabled")){
			return;
		}
		
		List<OfferwallProvider> order = GetOfferwallOrder();
		foreach(OfferwallProvider offerProvider in order){
			if(offerProvider.HasOffers()){
				offerProvider.ShowOfferwall();
				showedOfferwall = true;
				return;
			}
		}
	}
	
	/// <summary>
	/// Nothing is shown unless Offers/VideoEnabled is true; unlike ShowOfferwall it leaves
	/// showedOfferwall unchanged.
	/// </summary>
	public void ShowVideo() {
		FetchSettings fetchSettings = FetchSettings.GetInstance;
		if(!fetchSettings.GetSetting(false, "Offers", "VideoEnabled")){
			return;
		}
		
		List<VideoProvider> order = GetVideoOrder();
		foreach(VideoProvider provider in order){
			if(provider.HasVideos()){
				provider.ShowVideo();
				return;
			}
		}
	}
	
	#region Called by Native
	
	public void GotCurrency(InventoryManager.ComsumableType type, int amount) {
		StartCoroutine(GotCurrencyInternal(type, amount));
	}
	
	/// <summary>
	/// Waits frame by frame for InventoryManager.instance, so rewards that arrive before it exists
	/// are not lost; the amount is recorded as Earned.
	/// </summary>
	private IEnumerator GotCurrencyInternal(InventoryManager.ComsumableType type, int amount){
		while(InventoryManager.instance == null){
			yield return null;
		}
		InventoryManager.instance.AddItemCount(type, amount, InventoryManager.TransactionType.Earned);
	}
		
	#endregion
}
