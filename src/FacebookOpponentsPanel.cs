/*
 * Lists the player's Facebook friends in a scrolling grid so that one can be challenged to a game
 * or invited. Show reuses any lists already fetched and calls LoadUsers, which attaches to a
 * FacebookFetchFriendsService on this object and starts a fetch. The service's callbacks store
 * sorted lists and pass through CheckToRefresh and UpdateState to UpdateDisplayedList. currentList
 * chooses which stored list the ShowList coroutine draws: Play shows friends with the app, and
 * Invite shows friends without it and turns on search. Clicking a row goes to UserClicked, which
 * sends an invite when the id is 0 and starts a challenge otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FacebookOpponentsPanel : NewPanelParent {
	private string errorMessage = string.Empty;

	/// <summary>
	/// Set by the first panel enabled in OnEnable and never cleared here, so later panels leave the
	/// first reference in place.
	/// </summary>
	public static FacebookOpponentsPanel instance;
	
	public GameObject loadingPanel;
	
	public GameObject PlayerPrefab;
	public UILabel title;
	private List<GameObject> scrollListItems = new List<GameObject>();
	public UIDraggablePanel ScrollListPanel;
	public UIGrid scrollListGrid;
	public GameObject PlayButton,
					InviteButton;
	public UILabel errorLabel;
	
	public UIInput searchInput;
	public GameObject searchGroup;
	
	bool loading = false;
	
	/// <summary>
	/// In ShowList, only rows drawn while portraitsDrawn is below this value get true as the second
	/// InitData argument, so rows 1 to 12 get true and row 13 onward gets false.
	/// </summary>
	int maxPortraits = 12;	
	
	/// <summary>
	/// These are the lists that are actually drawn. After each fetch they refer to the same list
	/// objects as friendsWithApp and friendsWithoutApp, through SetFriendsWithApp and
	/// SetFriendsWithoutApp.
	/// </summary>
	List<FacebookUser> usersWithApp;
	List<FacebookUser> usersWithoutApp;
	CurrentList currentList = CurrentList.None;
	
	int portraitsDrawn;
	
	/// <summary>
	/// When null, FilterFriends returns the fetched list unchanged. Only the with-app list is ever
	/// filtered.
	/// </summary>
	public List<ulong> IgnoredFacebookIds;

	private List<FacebookUser> friendsWithApp = new List<FacebookUser>();
	private List<FacebookUser> friendsWithoutApp = new List<FacebookUser>();
	
	private string currentErrorMessage;
	private bool loadingFriends;
	private bool startingGame;
	
	private FacebookFetchFriendsService service;
	
	[HideInInspector]
	public FacebookUser newFriend;
	
	protected void OnEnable()
	{
		// Kept hidden until UpdateDisplayedList enters Invite mode.
		searchGroup.SetActive(false);
		
		if(instance == null)
		{
			instance = this;
		}
	}
	
	public void Show()
	{
		BackButtonManager.Instance.OnBackButtonPressed(OnBackClicked);
		base.Show((NewPanelParent)null);	
		
		startingGame = false;
		currentList = CurrentList.None;
		
		// Reuses lists from an earlier fetch so there is data to draw before the new fetch
		// returns.
		SetFriendsWithApp(friendsWithApp);
		SetFriendsWithoutApp(friendsWithoutApp);

		LoadUsers();
		UpdateDisplayedList();
		// Switches to the Play list through SwitchedList, so the redraw happens one frame later.
		OnPlayClicked();
		
		// The search field reports a submit by sending the message named in functionName to
		// eventReceiver.
		searchInput.eventReceiver = gameObject;
		searchInput.functionName = "Submitted";
	}
	
	/// <summary>
	/// Named as the search input's functionName, so it must keep this name and take no arguments.
	/// </summary>
	public void Submitted()
	{
		SearchSubmitted();
	}
	
	public void SearchSubmitted()
	{
		currentList = CurrentList.Invite;
		UpdateListWithSearch();
	}
	
	public void FacebookSearchClicked()
	{
		currentList = CurrentList.Invite;
		UpdateListWithSearch();
	}
	
	public void OnPlayerClicked(GameObject buttonClicked)
	{
		GUIUserDescription userButton = buttonClicked.GetComponent<GUIUserDescription>();
		// Only rows that carry a GUIUserDescription with a user attached respond to a click.
		if(userButton && userButton.fbUser != null)
		{
			UserClicked(userButton.fbUser);
		}
	}
	
	/// <summary>
	/// Marks the friend with FacebookFriendsManager before the dialog opens, so the mark holds
	/// whichever button is chosen. ifYesClicked runs only after UserClicked has started the
	/// challenge or invite.
	/// </summary>
	public void PromptToPlayNewFriend(Action ifYesClicked)
	{
		if(newFriend != null)
		{
			//Only prompt to play the new friend once per lifetime of the app
			FacebookFriendsManager.instance.FriendPrompted(newFriend);
			
			NewGenericDialog.instance.ShowYesNo( "Challenge New Friend?",
										newFriend.FacebookName + " has recently joined Mines And Magic. Want to challenge them to a game now?", 
										"yes", "no",
										delegate
										{
											// Must run before newFriend is cleared on the next
											// line.
											UserClicked(newFriend);
											newFriend = null;
															
											if(ifYesClicked != null)
												ifYesClicked();
										},
										delegate
										{
											newFriend = null;
										});
			
		}
		else
		{
			Debug.Log("FacebookOpponentsPanel - no new friend queued for challenge");
		}
	}
	
	public void UserClicked( FacebookUser fbUserClicked )
	{	
		// An id of 0 marks an entry that can only be reached through its invite token. Any other
		// id is challenged directly.
		if(fbUserClicked.FacebookId == 0)
		{
			Debug.Log("FacebookOpponentsPanel - user had fb id of 0, send fb invite with user token: " + fbUserClicked.FacebookInviteToken);
			SocialManager.instance.DoFacebookInviteWithToken(	fbUserClicked.FacebookInviteToken,
																delegate(){
																	InviteSuccess();
																});
		}
		else
		{
			//do challenge
			BSUser user = BSUser.PartialUser(null, fbUserClicked.FacebookName, null, fbUserClicked.FacebookId);
			// GameState is reset for this opponent before the challenge coroutine starts; the
			// coroutine runs on this component, so its lifetime is tied to this object.
			GameState.ResetForInvite(user);
			StartCoroutine(NewAsyncGameMenu.instance.StartChallenge(false));
		}
	}
	
	public void InviteSuccess()
	{
		NewGenericDialog.instance.ShowOk("Invite Succeeded", 
											"Your invitation has been sent!",
											"OK", null, 
											false, false, false);
	}
	
	public void LoadUsers()
	{
		// Blocks overlapping fetches. loadingFriends is cleared by either the success path or the
		// failure path.
		if( loadingFriends )
		{
			Debug.Log("Already loading users...");
			return;
		}
			
		loadingPanel.SetActive(true);
		Debug.Log("LoadingUsers...");
		currentErrorMessage = null;
		loadingFriends = true;
		callbackCount = 0;
		
		// Reuses the service component if one is already attached, otherwise adds one.
		service = GetComponent<FacebookFetchFriendsService>();
		if(service == null)
		{
			service = gameObject.AddComponent<FacebookFetchFriendsService>();
		}
		
		// Removing a handler that isn't attached does nothing, so removing before adding leaves
		// exactly one subscription each time LoadUsers runs again and stops callbacks from firing
		// twice.
		service.FetchedFriendsWithApp -= FetchedFriendsWithSuccess;
		service.FetchedFriendsNoApp -= FetchedFriendsWithoutSuccess;
		service.FetchedLocalUser -= FetchedMeSuccess;

		service.FailedWithError -= FetchFriendsFailedWithError;
		
		service.FetchedFriendsWithApp += FetchedFriendsWithSuccess;
		service.FetchedFriendsNoApp += FetchedFriendsWithoutSuccess;
		service.FetchedLocalUser += FetchedMeSuccess;
		service.FailedWithError += FetchFriendsFailedWithError;
		
		// RefreshView then draws whatever loading and error state is current after the request has
		// been issued.
		service.FetchFriends();
		RefreshView();
		
	}
	
	public void OpenFacebookInviteMenu()
	{
		SocialManager.instance.DoFacebookInvite();
	}
	
	bool UserHasApp(FacebookUser fbUser)
	{
		if (friendsWithApp != null) 
			return friendsWithApp.Contains(fbUser);
		else
			return false;
	}
	
	void RefreshView()
	{
		UpdateState(loadingFriends, currentErrorMessage);
	}
	
	/// <summary>
	/// Returns the same list instance when no ignore list is set. Otherwise it returns a new list
	/// without the ignored ids and keeps the original order.
	/// </summary>
	private List<FacebookUser> FilterFriends(List<FacebookUser> friends)
	{

		if(IgnoredFacebookIds == null)
			return friends;
		
		List<FacebookUser> newList = new List<FacebookUser>();
		foreach(FacebookUser friend in friends)
		{
			if(! IgnoredFacebookIds.Contains(friend.FacebookId) )
			{
				newList.Add(friend);
			}
		}
		
		return newList;
	}
	
	private void FetchedFriendsWithSuccess(List<FacebookUser> friendsWithApp)
	{
		Debug.Log("FacebookOpponentsPanel - FetchedFriendsWithSuccess: " + friendsWithApp.Count);
		this.friendsWithApp = FilterFriends(friendsWithApp);
		// string.CompareTo compares by the current culture, so names are ordered alphabetically
		// for the device's locale.
		this.friendsWithApp.Sort((x,y) => x.FacebookName.CompareTo(y.FacebookName));
		SetFriendsWithApp(this.friendsWithApp);
		
		CheckToRefresh();
	}
	
	private void FetchedFriendsWithoutSuccess(List<FacebookUser> friendsWithoutApp)
	{	
		Debug.Log("FacebookOpponentsPanel - FetchedFriendsWithoutSuccess: " + friendsWithoutApp.Count);
		// This list is not filtered and is sorted in place, so the list object passed in by the
		// service is reordered.
		this.friendsWithoutApp = friendsWithoutApp;
		this.friendsWithoutApp.Sort((x,y) => x.FacebookName.CompareTo(y.FacebookName));
		SetFriendsWithoutApp(this.friendsWithoutApp);
		
		CheckToRefresh();
	}
	
	private void FetchedMeSuccess(FacebookLocalUser localUser)
	{
		Debug.Log("FacebookOpponentsPanel - FetchedMeSuccess ");

	}
	
	/// <summary>
	/// Counts success callbacks since LoadUsers last reset it to 0.
	/// </summary>
	private int callbackCount = 0;
	
	private void CheckToRefresh()
	{
		callbackCount++;		
		// With a threshold of 1, the first success callback of either kind ends loading and
		// redraws, and a later callback redraws again.
		if(callbackCount >= 1)
		{
			loadingFriends = false;
			loadingPanel.SetActive(false);
			RefreshView();
		}
		else
		{
			Debug.Log("FacebookOpponentsPanel - still waiting for another friend fetch before refresh ");
		}
	}
	
	private void FetchFriendsFailedWithError(string error)
	{
		// The stored error is shown on errorLabel by UpdateState; the friend lists are left as
		// they were.
		currentErrorMessage = error;
		loadingFriends = false;
		loadingPanel.SetActive(false);
		RefreshView();
		
		Debug.LogError("Failed to load friends: " + error);
	}
	
	public void SetFriendsWithApp(List<FacebookUser> friends)
	{
		usersWithApp = friends;
	}
	
	public void SetFriendsWithoutApp(List<FacebookUser> friends)
	{
		usersWithoutApp = friends;
	}

	/// <summary>
	/// A null or empty message clears the label. The global load overlay follows refreshingFriends,
	/// and the current list is always redrawn.
	/// </summary>
	public void UpdateState(bool refreshingFriends, string errorMessage)
	{		
		bool changedLoading = refreshingFriends != loading;
		
		errorLabel.text = string.IsNullOrEmpty(errorMessage) ? string.Empty : errorMessage;
		
		loading = refreshingFriends;
		
		if( loading )
		{
			NewLoadPanel.On("Loading...");
		}
		else
		{			
			NewLoadPanel.Off();
		}
		
		
		UpdateDisplayedList();
	}
	
	void UpdateDisplayedList()
	{
		ClearList();
		
		Debug.Log("UpdateDisplayedList()");
		
		if( currentList == CurrentList.Play )
		{
			Debug.Log("UpdateDisplayedList() - show play list");
			
			// The string form of StopCoroutine only stops coroutines started by name, which is why
			// every ShowList start and stop uses the name.
			StopCoroutine("ShowList");
			StartCoroutine("ShowList", usersWithApp);
						
			searchGroup.SetActive(false);
		}
		else if( currentList == CurrentList.Invite )
		{
			Debug.Log("UpdateDisplayedList() - show invite list");
			
			StopCoroutine("ShowList");
			StartCoroutine("ShowList", usersWithoutApp);
			
			searchGroup.SetActive(true);
			// Gives the search field focus as soon as the invite list appears.
			searchInput.selected = true;
		}
		else
		{
			Debug.Log("UpdateDisplayedList() - show no list");
		}
	}
	
	/// <summary>
	/// Does a case-insensitive substring match over usersWithoutApp only; for example, "an" matches
	/// "Dana". Empty text shows the whole list, and no matches leaves an empty grid with a message.
	/// </summary>
	void UpdateListWithSearch()
	{
		ClearList();
		string searchText = searchInput.text;
		List<FacebookUser> results = new List<FacebookUser>();
		
		if(searchText.Length > 0)
		{
			errorLabel.text = string.Empty;
			
			foreach(FacebookUser user in usersWithoutApp)
			{
				if(user.FacebookName.ToLower().Contains(searchText.ToLower()) )
				{
					results.Add(user);
				}
			}
			if(results.Count <= 0)
			{
				errorLabel.text = "No friends without game found for '" + searchText + "'";
			}
		}
		else
		{
			results = usersWithoutApp;
		}
		
		StopCoroutine("ShowList");
		StartCoroutine("ShowList", results);
	}
	
	/// <summary>
	/// Builds one row per user and yields a frame every ten rows to spread the work. For example,
	/// 25 users yield after rows 10 and 20, with the grid repositioned each time.
	/// </summary>
	IEnumerator ShowList( List<FacebookUser> users ){
		if(users == null )
			yield break;
		int i = 0;
		
		portraitsDrawn = 0;
		
		GameObject tab = null;
		
		// An empty list leaves the title as it was.
		if(users.Count > 0)
		{
			if( currentList == CurrentList.Play )
			{
				title.text = "Choose Opponent";
			}
			else
			{
				title.text = "Invite Friend";
			}
			
			foreach(FacebookUser user in users)
			{	
				FBUserButton userButton = AddUser(user);
				
				portraitsDrawn++;
				
				i++;
				if( i%10 == 0 )
				{
					yield return null;
					scrollListGrid.Reposition();
				}
			}
		}
		
		// Repositions now and again after one more frame, then snaps the scroll view back to its
		// start.
		scrollListGrid.Reposition();
		scrollListGrid.repositionNow = true;
		
		yield return null;

		scrollListGrid.Reposition();
		scrollListGrid.repositionNow = true;
		
		ScrollListPanel.ResetPosition();
	}

	public FBUserButton AddUser( FacebookUser user )
	{
		// Without a prefab, nothing is added and null is returned.
		if(!PlayerPrefab)
		{
			return null;
		}
		
		GameObject item = AddItem( PlayerPrefab );
		
		FBUserButton button = item.GetComponent<FBUserButton>();
		
		if(button)
		{
			button.InitData( user, (portraitsDrawn < maxPortraits) );
		}
	
		return button;
	}
	
	GameObject AddItem( GameObject prefab )
	{
		GameObject child = NGUITools.AddChild(scrollListGrid.gameObject, prefab);
		// Tracked so that ClearList can destroy the row later.
		scrollListItems.Add(child);
		
		return child;
	}
	
	/// <summary>
	/// Destroys every tracked row and starts a fresh tracking list. Unity's Destroy takes effect at
	/// the end of the frame.
	/// </summary>
	void ClearList()
	{
		ScrollListPanel.ResetPosition();
		
		foreach( GameObject item in scrollListItems )
		{
			Destroy(item);
		}
		
		scrollListItems = new List<GameObject>();
	}
	
	/// <summary>
	/// Waiting one frame lets the rows destroyed by ClearList go away before UpdateDisplayedList
	/// adds new ones.
	/// </summary>
	IEnumerator SwitchedList()
	{
		ClearList();
		yield return null;
		UpdateDisplayedList();
	}
	
	public void OnBackClicked()
	{
		Hide();		
		NewAsyncGameMenu.instance.Show();
	}
	
	public void OnPlayClicked()
	{
		currentList = CurrentList.Play;
		StartCoroutine(SwitchedList());
		
		// Only one of the two buttons is visible at a time; in Play mode, Invite is the one
		// offered.
		PlayButton.SetActive(false);
		InviteButton.SetActive(true);
	}
	
	/// <summary>
	/// Opens the SocialManager invite flow. The Invite list itself is reached only through the
	/// search handlers.
	/// </summary>
	public void OnInviteClicked()
	{
		OpenFacebookInviteMenu();
	}
	
		

	/// <summary>
	/// None draws no list at all.
	/// </summary>
	enum CurrentList
	{
		None,
		Play,
		Invite
	}
}
