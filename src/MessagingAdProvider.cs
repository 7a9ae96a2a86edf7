/*
 * Adapts Yerdy messages to GameOverAdRunner: RunAd shows a message for the chosen placement, falls
 * back to the single launch placement, and keeps the status Running until a dismissal arrives.
 */
using P31RestKit;
using UnityEngine;

public class MessagingAdProvider : GameOverAdProvider {
	public const string LAUNCH_PLACEMENT = "launch";
	const string PLACEMENT_LAUNCH_SINGLE = "launch_single";
	public const string GAME_OVER_PLACEMENT = "game_over";
	AdStatus currentStatus;
	string placement = LAUNCH_PLACEMENT;
	
	public string Placement {
		get { return placement; }
		set { placement = value; }
	}
	
	void Start(){
		YerdyCallbacks.DidDismissMessage += DidDismissMessage;
	}
	
	void OnDestroy(){
		YerdyCallbacks.DidDismissMessage -= DidDismissMessage;
	}
	
	public override string GetAdTag() {
		return "Messaging";
	}
	
	public override AdStatus GetAdStatus(){
		return currentStatus;
	}
		
	public override bool RunAd() {
		Debug.Log("RunAd called. Starting Yerdy Messaging.");
		currentStatus = AdStatus.Running;
		if (Yerdy.IsMessageAvailable(placement)) {
			Debug.Log("Lauching yerdy ad");
			Yerdy.ShowMessage(placement);
			return true;
		} else if(Yerdy.IsMessageAvailable(PLACEMENT_LAUNCH_SINGLE)) {
			Debug.Log("Lauch single yerdy ad");
			Yerdy.ShowMessage(PLACEMENT_LAUNCH_SINGLE);
			return true;
		}
		// With neither placement available the status is Failed, and returning false tells the
		// runner to move on.
		Debug.Log("No message available");
		currentStatus = AdStatus.Failed;
		return false;
	}
	
	/// <summary>
	/// Any dismissal, from any placement, marks Success and ends GameOverAdRunner's wait.
	/// </summary>
	private void DidDismissMessage(string placement) {
		currentStatus = AdStatus.Success;
	}
	
}
