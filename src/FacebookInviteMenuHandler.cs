/*
 * Provides the abstract view contract for the Facebook friend picker and the menu handler that
 * fills it. Activate pushes whatever friend lists are stored to the view, shows it and refreshes
 * its loading and error state. FetchedFriends filters the with-app list by IgnoredFacebookIds,
 * sorts both lists by name and pushes them to the view. Picking a friend builds a partial BSUser
 * and starts an invite game, while other actions hand off to SocialManager and MenuManager.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class FacebookInviteMenuView : UIPanelHelper {
	public abstract void SetHandler(FacebookInviteMenuHandler handler);
	public abstract void SetFriendsWithApp(List<FacebookUser> friends);
	public abstract void SetFriendsWithoutApp(List<FacebookUser> friends);
	public abstract void UpdateState(bool refreshingFriends, string errorMessage);
}

public class FacebookInviteMenuHandler : MonoBehaviour, IMenuHandler {
	public FacebookInviteMenuView view;
	
	/// <summary>
	/// Ids removed from the with-app list only; a null list turns filtering off.
	/// </summary>
	public List<ulong> IgnoredFacebookIds;

	private string currentErrorMessage;

	private List<FacebookUser> friendsWithApp;
	private List<FacebookUser> friendsWithoutApp;

	private bool loadingFriends;
	private bool startingGame;
	
#region IMenuHandler implementation
	public bool ShowBanners {
		get { return false; }
	}
	
	public bool CanUseBackButton {
		get { return true; }
	}
	
	public bool AddToMenuStack {
		get { return true; }
	}
#endregion
	
	private void Awake()
	{
		view.SetHandler(this);
		gameObject.SetActive(false);
	}
	
	public void Activate()
	{
		gameObject.active = true;
		currentErrorMessage = null;
		startingGame = false;
		
		// Before any fetch these lists may still be null and are passed to the view as they are.
		view.SetFriendsWithApp(friendsWithApp); // override any of this shit
		view.SetFriendsWithoutApp(friendsWithoutApp); // override any of this shit
		view.Show();
		
		LoadUsers();
	}

	public void Deactivate()
	{
		gameObject.active = false;
		loadingFriends = false;
		startingGame = false;
		view.Hide();
	}
	
	public void GoBack()
	{
		MenuManager.Instance.OpenGameList();
	}

	public void LoadUsers() {
		Debug.LogError("THIS SHOULDN'T BE USED!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
		Debug.LogError("THIS SHOULDN'T BE USED!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
		Debug.LogError("THIS SHOULDN'T BE USED!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
		// Returns early while a load is flagged, so the view state is not reset mid-load.
		if(loadingFriends) {
			return;
		}
		
		currentErrorMessage = null;
		
		RefreshView();
	}
	
	/// <summary>
	/// Order matters: GameState is reset for the invited user before the play action runs and
	/// MenuManager is told the game is starting.
	/// </summary>
	public void SelectedUser(FacebookUser fbUser) {
		StatsTracking.logEvent("facebookFriendGameStarted");
		BSUser user = BSUser.PartialUser(null, fbUser.FacebookName, null, fbUser.FacebookId);

        GameState.ResetForInvite(user);
		GameHud.GetInstance.DoPlayButtonStuff();
		MenuManager.Instance.GameStarting();
	}

	public void OpenFacebookInviteMenu() {
		SocialManager.instance.DoFacebookInvite();
	}
	
	public void OpenAllUsers() {
		MenuManager.Instance.OpenAllUsersInviteList();
	}
	
	/// <summary>
	/// FacebookUser does not override Equals, so Contains matches the same object reference, not
	/// the id.
	/// </summary>
	private bool UserHasApp(FacebookUser fbUser) {
		if(friendsWithApp != null) {
			return friendsWithApp.Contains(fbUser);
		}
		return false;
	}
	
	private void RefreshView() {
		view.UpdateState(loadingFriends, currentErrorMessage);
	}
	
	/// <summary>
	/// Without an ignore list it returns the caller's own list, so the sort in FetchedFriends sorts
	/// that list in place.
	/// </summary>
	private List<FacebookUser> FilterFriends(List<FacebookUser> friends) {
		if(IgnoredFacebookIds == null) {
			return friends;
		}
		
		List<FacebookUser> filtered = new List<FacebookUser>();
		foreach(FacebookUser fbUser in friends) {
			if(!IgnoredFacebookIds.Contains(fbUser.FacebookId)) {
				filtered.Add(fbUser);
			}
		}
		return filtered;
	}
	
	private void FetchedFriends(List<FacebookUser> withApp, List<FacebookUser> withoutApp, FacebookLocalUser localUser) {
		friendsWithApp = FilterFriends(withApp);
		friendsWithoutApp = withoutApp;
		
		// Names are compared with string.CompareTo; a friend with a null name would throw.
		friendsWithApp.Sort(delegate(FacebookUser x, FacebookUser y) {
            return x.FacebookName.CompareTo(y.FacebookName);
        });
		friendsWithoutApp.Sort(delegate(FacebookUser x, FacebookUser y) {
			return x.FacebookName.CompareTo(y.FacebookName);
		});
		
		view.SetFriendsWithApp(friendsWithApp);
		view.SetFriendsWithoutApp(friendsWithoutApp);
		
		loadingFriends = false;
		RefreshView();
    }
	
	/// <summary>
	/// Loading is cleared before the refresh so the view stops showing progress.
	/// </summary>
	private void FetchFriendsFailedWithError(string error) {
		loadingFriends = false;
		RefreshView();
		Debug.LogError("Failed to load friends: " + error);
    }
}
