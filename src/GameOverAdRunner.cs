/*
 * Plays game-over ads by trying providers in a configured order until one succeeds. The order
 * comes from the "GameOverAdOrder" list in FetchSettings and is rebuilt on each settings change,
 * or it comes from a list passed to Run. RunLoop asks each provider to run, polls its status every
 * frame while it reports Running and stops at the first success; Running, Finished and LastResult
 * let callers watch the outcome.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameOverAdRunner : MonoBehaviour {
	
	List<GameOverAdProvider> providers = null; // Just the list
	List<GameOverAdProvider> providerOrder = null; // Ordered by fetch settings
	List<GameOverAdProvider> tempOrder = null; // Replaces ordered if set
	bool debug = false;
	bool running = false;
	AdStatus lastResult;

	
	public bool Running { get { return running; } }
	public bool Finished { get { return !running; } }
	public AdStatus LastResult { get { return lastResult; } }
	
	// Use this for initialization
	void Start () {
		
		Object[] objs = GetComponents<GameOverAdProvider>();
		
		providers = new List<GameOverAdProvider>();
		
		foreach(Object o in objs){
			providers.Add( (GameOverAdProvider)o );
		}

		// Removing the handler first keeps it from being subscribed twice.
		FetchSettings.SettingsChangedEvent -= UpdateOrder;
		FetchSettings.SettingsChangedEvent += UpdateOrder;
		
		UpdateOrder();
	}
	
	void OnDestroy() {
		FetchSettings.SettingsChangedEvent -= UpdateOrder;
	}
	
	void UpdateOrder(){
		if (debug) {
			Debug.Log("UpdateOrder() called");
		}
		FetchSettings settings = FetchSettings.GetInstance;
		List<string> adOrder = settings.GetListSetting(new List<string>(), "GameOverAdOrder");

		providerOrder = BuildOrder(adOrder);
	}
	
	/// <summary>
	/// Each tag is matched against this object's providers first, then against every provider in
	/// the scene, where the last match wins; unknown tags are dropped and repeated tags give
	/// repeated entries.
	/// </summary>
	List<GameOverAdProvider> BuildOrder(List<string> stringOrder){
		if (debug) {
			Debug.Log("BuildOrder executing...");
		}
		List<GameOverAdProvider> orderedProviders = new List<GameOverAdProvider>();
		GameOverAdProvider[] allProviders = FindObjectsOfType(typeof(GameOverAdProvider)) as GameOverAdProvider[];
		
		
		//Order them first
		foreach(string s in stringOrder){
			if (debug) {
				Debug.Log("BuildOrder called for " + s);
			}
			GameOverAdProvider p = providers.Find ( delegate(GameOverAdProvider obj) { 
				Debug.Log("BuildOrder found provider: " + obj.name + ", tag = " + obj.GetAdTag());
				return obj.GetAdTag() == s; 
			});
			
			if (p == null) {
				foreach (GameOverAdProvider potentialEntry in allProviders) {
					if (debug) {
						Debug.Log("Found ad provider: " + potentialEntry.GetAdTag());
					}
					if (potentialEntry.GetAdTag() == s) {
						p = potentialEntry;
					}
				}	
			}
			
			if(p != null) {
				if (debug) {
					Debug.Log("Provider not null");
				}
				orderedProviders.Add(p);
			}else {
				if (debug) {
					Debug.Log("Provider is null");
				}
			}
		}
		
		if (debug) {
			Debug.Log("BuildOrder returning");
		}
		return orderedProviders;
	}
	
	/// <summary>
	/// StopCoroutine by name stops only coroutines started by that name, so both Run overloads
	/// start RunLoop as a string.
	/// </summary>
	public void Run(){
		// Execute all the ads in default order, starting at the top
		StopCoroutine("RunLoop"); // Incase it's already running
		tempOrder = null;
		StartCoroutine("RunLoop");
	}
	
	public void Run(List<string> order){
		if (debug) {
			Debug.Log ("Run(List<string> order) called");
		}
		StopCoroutine("RunLoop"); // Incase it's already running
		tempOrder = BuildOrder(order);
		StartCoroutine("RunLoop");
	}
	
	IEnumerator RunLoop(){
		lastResult = AdStatus.Running; // Just not success yet. 
		
		running = true;
		
		if (debug) {
			Debug.Log("RunLoop is running");
		}
		
		// A list passed to Run takes precedence over the settings order until the next plain Run
		// clears it.
		List<GameOverAdProvider> order = tempOrder != null ? tempOrder : providerOrder;
		
		foreach(GameOverAdProvider provider in order){
			
			if (debug) {
				Debug.Log("Will RunAd()");
			}
			
			// A provider that declines is skipped without logging; one that runs but ends in any
			// status other than Success is logged as failed, and the next one is tried.
			if(!provider.RunAd()){
				continue;
			}else{
				AdStatus status = provider.GetAdStatus();
				while(status == AdStatus.Running){
					yield return null; // Just wait for the next frame
					status = provider.GetAdStatus(); // Check our status again
				}
				
				if(status == AdStatus.Success){
					lastResult = AdStatus.Success;
					StatsTracking.logEvent("Saw Advertisement", "Ad Network", provider.GetAdTag() );
					break; // Exit this loop, since we're done
				}
				StatsTracking.logEvent("Failed Advertisement", "Ad Network", provider.GetAdTag() );
			}
		}
		
		StatsTracking.CommitLogTransaction();
		
		// Still being Running here means no provider succeeded, which includes an empty order.
		if(lastResult == AdStatus.Running){
			lastResult = AdStatus.Failed;
		}
		
		running = false;
	}
}
