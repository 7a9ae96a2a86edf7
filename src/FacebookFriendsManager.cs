/*
 * Keeps the player's Facebook friend lists and local Facebook user, which
 * FacebookFetchFriendsService delivers through events that UpdateFriends wires up. From the
 * with-app list it picks a newly found friend, using a comma-joined id cache in KeychainPrefs that
 * GetNewFoundFriend and FriendPrompted share. It submits cached ids to the server, waiting once
 * for a login if needed. It also syncs the logged-in BSUser's name and email from Facebook.
 * GetSuggestedGames uses the stored lists to offer up to three opponents or invitees.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class FacebookFriendsManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the most recently awakened instance is the one other code reaches.
	/// </summary>
	public static FacebookFriendsManager instance;
	
	/// <summary>
	/// Set by UpdateFriends and cleared only in FetchedFriendsFailure; IsUpdating reports whether
	/// it is non-null.
	/// </summary>
	private FacebookFetchFriendsService service;

    private List<FacebookUser> friendsWithApp;
	private List<FacebookUser> friendsWithoutApp;
	private FacebookLocalUser localUser;

	/// <summary>
	/// Key for the comma-separated Facebook ids already cached or already prompted.
	/// </summary>
	private string FRIENDS_CACHE_KEY = "FrIndsCache";
	/// <summary>
	/// Key for a flag: 0 or missing means first launch, and it is set to 1 after the first cache
	/// save.
	/// </summary>
	private string FRIENDS_CACHE_FIRST_LAUNCH_KEY = "FrndsCacheFstLaunch";
	/// <summary>
	/// Key for a flag that becomes 1 after a successful submit, or after a submit with no ids.
	/// </summary>
	private string FRIENDS_SUBMITTED_KEY = "FrIndsSBMted";

	private void Awake()
	{
		instance = this;
	}
	
	public bool IsUpdating
	{
		get {
			return service != null;
		}
	}
	
	
	public List<FacebookUser> FriendsWithApp
	{
		get {
			return friendsWithApp;
		}
	}
	public List<FacebookUser> FriendsWithoutApp
	{
		get {
			return friendsWithoutApp;
		}
	}
	public FacebookLocalUser LocalUser
	{
		get {
			return localUser;
		}
	}
	
	public bool HasFriendsWithApp
	{
		get {
			return friendsWithApp != null && friendsWithApp.Count > 0;
		}
	}
	
	public bool HasFriendsWithoutApp
	{
		get {
			return friendsWithoutApp != null && friendsWithoutApp.Count > 0;
		}
	}
	
	/// <summary>
	/// Reuses an existing fetch service component on this GameObject, or adds one if there is none.
	/// </summary>
	public void UpdateFriends()
	{
		service = GetComponent<FacebookFetchFriendsService>();
		if(service == null) {
			service = this.gameObject.AddComponent<FacebookFetchFriendsService>();
		}

		// Removing each handler before adding it means repeated calls leave exactly one
		// subscription per event; removing a handler that is absent does nothing.
		service.FetchedFriendsWithApp -= this.FetchedFriendsWithSuccess;
		service.FetchedFriendsNoApp -= this.FetchedFriendsWithoutSuccess;
		service.FetchedLocalUser-= this.FetchedMeSuccess;
		service.FailedWithError -= this.FetchedFriendsFailure;
		
		service.FetchedFriendsWithApp += this.FetchedFriendsWithSuccess;
		service.FetchedFriendsNoApp += this.FetchedFriendsWithoutSuccess;
		service.FetchedLocalUser += this.FetchedMeSuccess;
		service.FailedWithError += this.FetchedFriendsFailure;
		
		service.FetchFriends();
	}

    /// <summary>
    /// Clears only the fetched data; the service reference and the KeychainPrefs entries stay as
    /// they are.
    /// </summary>
    public void Reset()
    {
        this.friendsWithApp = null;
        this.friendsWithoutApp = null;
        this.localUser = null;
    }

	/// <summary>
	/// Linear search by id; returns false until the with-app list has been fetched.
	/// </summary>
	public bool UserHasApp(ulong fbId)
	{
		if (this.friendsWithApp != null)
		{
			FacebookUser matchingUser = this.friendsWithApp.Find((FacebookUser fbUser) => {
                return fbUser.FacebookId == fbId;
            });
			return matchingUser != null;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Returns true with up to three random users, and sets isInvite to tell whether they still
	/// need an app invite. It returns false when no friends are known, or when any current game is
	/// the player's turn and not over.
	/// </summary>
	public bool GetSuggestedGames( List<BSGame> currentGames, out List<FacebookUser> users, out bool isInvite )
	{
		if( !HasFriendsWithApp && ! HasFriendsWithoutApp)
		{
			users = null;
			isInvite = false;
			return false;
		}

		List<ulong> activeGameIds = new List<ulong>();
		foreach(BSGame game in currentGames)
		{
			if(game.IsMyTurn() && ! game.IsGameOver())
			{
				users = null;
				isInvite = false;
				return false;
			}
			// Friends who already have a game with the player are excluded below.
			if(game.OtherUserId.HasValue)
			{
				activeGameIds.Add(game.OtherUserId.Value);
			}
		}

		List<FacebookUser> possibleFriendsWithApp = new List<FacebookUser>();
		List<FacebookUser> possibleFriendsWithoutApp = new List<FacebookUser>();

		if(HasFriendsWithApp)
		{
			foreach(FacebookUser fbUser in friendsWithApp)
			{
				if(!activeGameIds.Contains(fbUser.FacebookId))
				{
					possibleFriendsWithApp.Add(fbUser);
				}
			}
		}
		if(HasFriendsWithoutApp)
		{
			foreach(FacebookUser fbUser in friendsWithoutApp)
			{
				if(!activeGameIds.Contains(fbUser.FacebookId))
				{
					possibleFriendsWithoutApp.Add(fbUser);
				}
			}
		}

		// Friends with the app are preferred. For example, 5 with the app and 2 in active games
		// leaves 3 candidates, so all 3 are returned with isInvite false.
		if(possibleFriendsWithApp.Count > 0)
		{
			users = GetRandomUsers(possibleFriendsWithApp, 3);
			isInvite = false;
			return true;
		} else if(possibleFriendsWithoutApp.Count > 0)
		{
			users = GetRandomUsers(possibleFriendsWithoutApp, 3);
			isInvite = true;
			return true;
		} else {
			users = null;
			isInvite = false;
			return false;
		}
	}

	/// <summary>
	/// Shuffles a copy with Fisher–Yates and then trims it to count, so the caller's list is not
	/// changed. For example, 10 users with count 3 gives 3 random users.
	/// </summary>
	private List<FacebookUser> GetRandomUsers(List<FacebookUser> users, int count)
	{
		List<FacebookUser> returnList = new List<FacebookUser>(users);
		System.Random rng = new System.Random();

		// shuffle
		int n = returnList.Count;
		while (n > 1)
		{
			n--;
			int k = rng.Next(n + 1);
			FacebookUser value = returnList[k];
			returnList[k] = returnList[n];
			returnList[n] = value;
		}

		while(returnList.Count > count)
		{
			returnList.RemoveAt(returnList.Count - 1);
		}
		return returnList;
	}

    /// <summary>
    /// After storing the list, any friend who is not yet cached is handed to the opponents panel.
    /// </summary>
    private void FetchedFriendsWithSuccess (List<FacebookUser> friendsWithApp) {
        this.friendsWithApp = friendsWithApp;

		FacebookUser newFriend = GetNewFoundFriend(friendsWithApp);
		if(newFriend != null) {
			FacebookOpponentsPanel.instance.newFriend = newFriend;
		}
    }

    private void FetchedFriendsWithoutSuccess (List<FacebookUser> friendsWithoutApp) {
        this.friendsWithoutApp = friendsWithoutApp;
    }

    /// <summary>
    /// The sync depends on localUser, so the field must be assigned first.
    /// </summary>
    private void FetchedMeSuccess (FacebookLocalUser localUser) {
        this.localUser = localUser;
        SyncCurrentUser();
    }

	/// <summary>
	/// On first launch it caches every with-app id, sets the launch flag, submits the ids and
	/// returns null. Later it may resubmit the cached ids and then returns the first friend whose
	/// id is not cached. That friend is not added here, so it keeps being returned until
	/// FriendPrompted records it.
	/// </summary>
	private FacebookUser GetNewFoundFriend(List<FacebookUser> friendsWithAppList)
	{
		List<string> cachedFriends = new List<string>();

		bool isFirstLaunch = KeychainPrefs.GetInt(FRIENDS_CACHE_FIRST_LAUNCH_KEY, 0) == 0;

		if(!isFirstLaunch)
		{
			Debug.Log("FacebookFriendsManager - not first launch, look for new friend");
			string cachedFriendsString = KeychainPrefs.GetString(FRIENDS_CACHE_KEY, string.Empty);

			string[] cachedFriendStrings = cachedFriendsString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
			cachedFriends.AddRange(cachedFriendStrings);

			bool needsAnotherSubmit = KeychainPrefs.GetInt(FRIENDS_SUBMITTED_KEY, 0) == 1;
			// The resubmit runs whenever the submitted flag is not 1.
			if(!needsAnotherSubmit)
			{
				Debug.Log("FacebookFriendsManager - no successful friend submit yet, try submitting " + cachedFriends.Count + " friends now");
				SubmitFriends(cachedFriends, true);
			}

			foreach(FacebookUser friendIntChar in friendsWithAppList)
			{
				if(!cachedFriends.Contains(friendIntChar.FacebookId.ToString())) { // if we are in the list we don't have yet
					Debug.Log("FacebookFriendsManager - found a new friend to play with!");
					return friendIntChar;
				}
			}

			Debug.Log("FacebookFriendsManager - Didn't find a new friend to play with :(");
		} else {
			Debug.Log("FacebookFriendsManager - is first launch, save " + friendsWithAppList.Count + " friends to cache");
			foreach(FacebookUser friendChar in friendsWithAppList)
			{
				cachedFriends.Add(friendChar.FacebookId.ToString());
			}

			KeychainPrefs.SetString(FRIENDS_CACHE_KEY, string.Join(",", cachedFriends.ToArray()));
			KeychainPrefs.SetInt(FRIENDS_CACHE_FIRST_LAUNCH_KEY, 1);

			SubmitFriends(cachedFriends);
		}
		return null;
	}

	/// <summary>
	/// Appends the prompted friend's id to the cache so GetNewFoundFriend stops returning it; an id
	/// already present is appended again.
	/// </summary>
	public void FriendPrompted(FacebookUser friendWhoseBeenPrompted)
	{
		string cachedFriendsString = KeychainPrefs.GetString(FRIENDS_CACHE_KEY, string.Empty);
		string[] cachedFriendStrings = cachedFriendsString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
		List<string> cachedFriends = new List<string>(cachedFriendStrings);

		cachedFriends.Add(friendWhoseBeenPrompted.FacebookId.ToString());

		KeychainPrefs.SetString(FRIENDS_CACHE_KEY, string.Join(",", cachedFriends.ToArray()));
	}

	/// <summary>
	/// With no logged-in user it schedules a single delayed attempt. An empty or null list counts
	/// as submitted without any server call. Each real submit adds a new BSSubmitFriendsService
	/// component.
	/// </summary>
	private void SubmitFriends(List<string> friendIds, bool isRetry = false)
	{
		if(BSUserManager.Instance.CurrentUser == null) // only submit the friend if I'm logged in
		{
			Debug.Log("FacebookFriendsManager - can't submit friends to server, bsuser not yet logged in");
			StartCoroutine(RetrySubmit(friendIds, isRetry));
			return;
		}
		if(friendIds == null || friendIds.Count == 0)
		{
			KeychainPrefs.SetInt(FRIENDS_SUBMITTED_KEY, 1);
			return;
		}
		Debug.Log("FacebookFriendsManager - attempt to submit " + friendIds.Count + " friends to server " + (isRetry ? "because hasn't succeeded yet" : string.Empty));

		BSSubmitFriendsService submitFriendService = this.gameObject.AddComponent<BSSubmitFriendsService>();

		submitFriendService.OnNotifySubmitSuccess += this.FriendSubmitSucceeded;
		submitFriendService.OnNotifySubmitFailure += this.FriendSubmitFailed;

		submitFriendService.SubmitFriends(BSUserManager.Instance.CurrentUser, friendIds);
	}

	/// <summary>
	/// Waits 5 seconds and tries again only if a user is logged in by then; otherwise nothing is
	/// rescheduled.
	/// </summary>
	IEnumerator RetrySubmit(List<string> friendIds, bool isRetry)
	{
		yield return new WaitForSeconds(5);
		if(BSUserManager.Instance.CurrentUser != null)
		{
			SubmitFriends(friendIds, isRetry);
		}
	}

	private void FriendSubmitSucceeded()
	{
		Debug.Log("FacebookFriendsManager - Succeeded submitting friends!");
		// Once this flag is set, later non-first launches skip the resubmit in GetNewFoundFriend.
		KeychainPrefs.SetInt(FRIENDS_SUBMITTED_KEY, 1);
	}

	private void FriendSubmitFailed(BSError err)
	{
		// The submitted flag is left unchanged, so the next non-first GetNewFoundFriend call
		// submits again.
		Debug.Log("FacebookFriendsManager - Failed to submit friends");
	}

	private void FetchedFriendsFailure (string error) {
		Debug.Log("Failed to fetch friends: " + error);
		// Clearing the service makes IsUpdating false.
		service = null;
	}

	// Syncs local user with server so we can compare FB ids and such.
	// I need this because it's possible for the BSUser to exist without an FB ID.
	private void SyncCurrentUser() {
		FacebookLocalUser fb = localUser;
		BSUser currentUser = BSUserManager.Instance.CurrentUser;

		if(currentUser == null || fb == null) {
			return; // can't do shit yet
		}

		// Syncing goes ahead only when the BSUser's UserId equals the Facebook id.
		if(!currentUser.UserId.HasValue || currentUser.UserId.Value != fb.FacebookId) {
			return; // can't do shit. The user can't logout, so we shouldn't worry about logging out.
		}

		// just sync name and email
		bool hasChanges = false;
		// Only the fields that differ are filled in. A null or empty Facebook email never
		// overwrites Email or UserUniq, and both of those take the email value.
		BSUserDetails details = new BSUserDetails();
		if(currentUser.Name != fb.FacebookName) {
			hasChanges = true;
			details.Name = fb.FacebookName;
		}
		if(currentUser.Email != fb.Email && !String.IsNullOrEmpty(fb.Email)) {
			hasChanges = true;
			details.Email = fb.Email;
		}
		if(currentUser.UserUniq != fb.Email && !String.IsNullOrEmpty(fb.Email)) {
			hasChanges = true;
			details.UserUniq = fb.Email;
		}

		if(hasChanges) {
			StartCoroutine(SendUserUpdate(currentUser.Uuid, details));
		}
	}

	// This is an update user
	private IEnumerator SendUserUpdate(string uuid, BSUserDetails details) { 
		// Delays the request by one frame before it adds the update service component. The success
		// handler ignores its result, so the local BSUser is not replaced here.
		yield return null;
		BSUpdateUserService updateUserService = gameObject.AddComponent<BSUpdateUserService>();
		updateUserService.OnUpdateUserSuccess += delegate(BSUser updatedUser, string ignoreMe, string ignoreMeToo) {
			// do nothing
		};
		updateUserService.OnUpdateUserFailure += delegate(BSError error) {
			Debug.Log("Error updating user: " + error);
		};

		updateUserService.UpdateUser(uuid, details);
	}

}
