/*
 * Leaderboard menu handler that forwards Activate and Deactivate to the LeaderboardManager
 * singleton. It hides banners, allows the back button and goes on the menu stack.
 */
using UnityEngine;

public class LeaderboardMenuHandler : MonoBehaviour, IMenuHandler {
	
	public void Activate()
	{
		LeaderboardManager manager = LeaderboardManager.GetInstance;
		manager.Activate();
	}
	
	public void Deactivate()
	{
		LeaderboardManager manager = LeaderboardManager.GetInstance;
		manager.Deactivate();
	}

	public bool ShowBanners {
		get {
			return false;
		}
	}

	public bool CanUseBackButton {
		get {
			return true;
		}
	}

	public bool AddToMenuStack {
		get {
			return true;
		}
	}
}
