using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuiMenuFacebookInvite : FacebookInviteMenuView
{
	/*********************************************************/
	#region unity inspector variables

	// the instance of the player portrait prefab
	public GameObject PlayerPrefab = null;
	
	// the instance of the tab prefab
	public GameObject TabPrefab = null;

	// the instance of the player label
	public UILabel playerLabel = null;

	// the player portrait 
	public UITextureHelper playerPortrait = null;

	// the place where the coins and invite list should go
	public UIDraggablePanel ScrollListPanel = null;

	// the instance of the waiting panel
	public GuiMenuWaiting waitingPanel = null;
	
	// the play button
	public UIButton PlayButton = null;

	// the invite button
	public UIButton InviteButton = null;

	// the error label
	public UILabel errorLabel = null;

	// the input field
	public UIInput searchInput = null;

	// the search group object
	public GameObject searchGroup;


	#endregion

	/*********************************************************/
	#region private variables

	// the error message to display
	private string errorMessage = string.Empty;

	// the list of game objects that are in the list
	private List<GameObject> scrollListItems = new List<GameObject>();

	// the max a user portraits allowed to be drawn
	private int maxPortraits = 12;

	// the handler of this screen
	private FacebookInviteMenuHandler facebookInviteMenuHandler = null;

	// the loading state of the screen
	private bool loading = false;

	// the row index of each item added
	private int rowIndex = 0;

	// the friends with the app, people who are able to play
	private List<FacebookUser> usersWithApp = null;

	// the list of friends without the app, people whom you can invite
	private List<FacebookUser> usersWithoutApp = null;

	// the place to know which list we're looking at
	private CurrentList currentList = CurrentList.None;

	// the offset for y
	private float yOffset = 450;

	// we'll use this when we clear the list
	private float initYOffset = 450;

	// space between tabs to put players
	private float tabSpace = 80;
	
	// the number of portraits drawn
	private int portraitsDrawn = 0;

	// the spacer for the end of the list
	private GameObject spacer;


	// the list currently shown
	private enum CurrentList
	{
		None = 0,
		Play = 1,
		Invite = 2,
	}

	#endregion

	/*********************************************************/
	#region unity methods

	void Awake()
	{
		searchGroup.SetActive( false );
	}


	void Start()
	{
		// create the spacer that ends the list
		spacer = new GameObject( "ListSpacerPrefab" );
		BoxCollider spacerCollider = spacer.AddComponent<BoxCollider>();
		spacerCollider.size = new Vector3( tabSpace, tabSpace, 0.1f );
	}


	void OnDestroy()
	{
		// the spacer lives outside the menu, so remove it with the menu
		if ( spacer != null )
		{
			Destroy( spacer );
		}
	}


	protected override void OnEnable()
	{
		searchGroup.SetActive( false );
		base.OnEnable();
	}

	#endregion



	#region public inherited methods

	/// <summary>
	/// called from the parent menu to show the screen
	/// </summary>
	public override void Show()
	{
		base.Show();

		currentList = CurrentList.None;

		UpdatePlayerView();
		UpdateDisplayedList();

	}


	/// <summary>
	/// called when we have the friends with the app
	/// </summary>
	/// <param name='friends'>
	/// Friends.
	/// </param>
	public override void SetFriendsWithApp( List<FacebookUser> friends )
	{
		usersWithApp = friends;
	}



	/// <summary>
	/// called when we have the friends without the app
	/// </summary>
	/// <param name='friends'>
	/// Friends.
	/// </param>
	public override void SetFriendsWithoutApp( List<FacebookUser> friends )
	{
		usersWithoutApp = friends;

	}


	/// <summary>
	/// Sets the handler.
	/// </summary>
	/// <param name='handler'>
	/// Handler.
	/// </param>
	public override void SetHandler( FacebookInviteMenuHandler handler )
	{
		facebookInviteMenuHandler = handler;
	}


	/// <summary>
	/// Updates the state.
	/// </summary>
	/// <param name='refreshingFriends'>
	/// Refreshing friends.
	/// </param>
	/// <param name='errorMessage'>
	/// Error message.
	/// </param>
	public override void UpdateState( bool refreshingFriends, string errorMessage )
	{
		bool redrawNeeded = ( refreshingFriends != loading );

		loading = refreshingFriends;		

		// show the error message, if any
		this.errorMessage = errorMessage;
		errorLabel.text = errorMessage;

		// start off loading
		if ( loading )
		{
			GameHud.GetInstance.ShowLoadScreen( string.Empty );
		}
		else
		{
			GameHud.GetInstance.HideLoadScreen( );
		}


		// set up the current list stuff
		if ( loading )
		{
			currentList = CurrentList.None;
			UpdateDisplayedList();	
		}
		else if ( currentList == CurrentList.None )
		{
			if ( usersWithApp.Count > 0 )
			{ currentList = CurrentList.Play; }
			else
			{ currentList = CurrentList.Invite; }

			UpdateDisplayedList();
		}

	}	


	#endregion

	/*********************************************************/
	#region private methods


	/// <summary>
	/// puts the user on the list
	/// </summary>
	/// <param name='go'>
	/// Go.
	/// </param>
	private void RepositionOnList( GameObject go, float height )
	{
		go.transform.localPosition  = new Vector3( go.transform.localPosition.x
		                                         , go.transform.localPosition.y + yOffset
		                                         , go.transform.localPosition.z );
		
		yOffset -= ( float ) height;
	}


	/// <summary>
	/// Updates the list of users currently visible / can play with / can invite
	/// </summary>
	private void UpdateDisplayedList()
	{
		ClearList();		

		if ( currentList == CurrentList.Play )
		{
			StopCoroutine("ShowList");
			StartCoroutine("ShowList", usersWithApp );

			// hide the search bar
			searchGroup.SetActive( false );
		}
		else if ( currentList == CurrentList.Invite )
		{
			StopCoroutine("ShowList");
			searchGroup.SetActive( true );
			searchInput.selected = true;
		}

		PlayButton.isEnabled = currentList == CurrentList.Invite;
		InviteButton.isEnabled = currentList == CurrentList.Play;
	}


	/// <summary>
	/// this will called when we have a search and we need to update the list
	/// </summary>
	private void UpdateListWithSearch()
	{
		ClearList();

		// get the string
		string searchText = searchInput.text;

		if ( searchText.Length < 2 )
		{
			errorLabel.text = "Please enter at least 2 letters";
		}	
		else
		{
			errorLabel.text = string.Empty;

			// compare against the users without the app
			List<FacebookUser>invitefriends = new List<FacebookUser>();
			foreach ( FacebookUser user in usersWithoutApp )
			{
				if ( user.FacebookName.ToLower().Contains( searchText.ToLower()  ) )
				{
					invitefriends.Add( user );
				}
			}

			StopCoroutine("ShowList");
			StartCoroutine("ShowList", invitefriends );
		}
	}

	
	/// <summary>
	/// Shows the list.
	/// </summary>
	/// <returns>
	/// The list.
	/// </returns>
	/// <param name='users'>
	/// Users.
	/// </param>
	IEnumerator ShowList(List<FacebookUser> users)
	{
		Debug.Log("SHOW LIST 1");

		if ( users == null )
			yield break;

		Debug.Log("SHOW LIST 2");
		
		// the counter to see if we have to fade
		int x = 0;

		
		// reset the portrait count
		portraitsDrawn = 0;

		
		// the tab to add the first time?
		GameObject tab = null;

		// go through the list of playable friends
		if ( users.Count > 0 )
		{
			Debug.Log("SHOW LIST 3");

			if ( currentList == CurrentList.Play )
			{
				tab = AddTab ( Strings.CHOOSE_FRIEND );
			}
			else
			{
				tab = AddTab( Strings.INVITE_FRIEND );
			}

			
			foreach ( FacebookUser user in users )
			{
				Debug.Log("SHOW LIST " + user.FacebookName);

				// draw the users
				GUIUserDescription gd = AddUser ( user, tab );
				
				portraitsDrawn ++;
				x ++;
				if ( x % 2 == 0 && gd != null )
				{
					int tempdepth = gd.backgroundDark.depth;
					gd.backgroundDark.depth = gd.backgroundLight.depth;
					gd.backgroundLight.depth = tempdepth;
					
				}
				
				if ( x > 20  )
				{
					// wait for the next render
					yield return null;
				}
			}
			
			
		}

		// add the spacer
		AddItem ( spacer, tabSpace );

		// reset the scroll panel
		ScrollListPanel.ResetPosition();
		yield break;
	}
	
	
	/// <summary>
	/// adds a tab to the screen
	/// </summary>
	/// <param name="title"></param>
	GameObject AddTab( string title )
	{
		GameObject tabGO = AddItem( TabPrefab, 229 );
		
		GUISectionHeader tab = tabGO.GetComponent<GUISectionHeader>();
		tab.SetTitle( title );
		
		float labelWidth = tab.Label.relativeSize.x * tab.Label.transform.localScale.x;


		return tabGO;
	}


	/// <summary>
	/// adds a user portrait to the screen
	/// </summary>
	/// <param name="user"></param>
	public GUIUserDescription AddUser( FacebookUser user, GameObject tab )
	{
		// make sure we're allowed to add
		if ( PlayerPrefab == false )
		{ return null; }

		// create the GO
		GameObject newGO = AddItem ( PlayerPrefab, 122 );

		// add to the tab
		GUISectionHeader gsh = tab.GetComponent<GUISectionHeader>( );
		if ( gsh != null )
		{
			gsh.tabSprite.localScale += new Vector3( 0, 122, 0 );
		}

		
		// init the data
		GUIUserDescription gg = newGO.GetComponent<GUIUserDescription>();
		if ( gg )
		{
			gg.InitData( user, portraitsDrawn < maxPortraits );
		}


		return gg;
	}


	/// <summary>
	/// adds a game object to the list
	/// </summary>
	/// <param name="prefab"></param>
	/// <returns></returns>
	private GameObject AddItem( GameObject prefab, float height )
	{
		// spawn the instance of the prefab
		GameObject instance = NGUITools.AddChild( ScrollListPanel.gameObject, prefab );
		RepositionOnList( instance, height );
		
		// add it to the name
		instance.name = string.Format("{0:00000} - {1}", rowIndex, instance.name);
		
		// increase the index
		rowIndex++;
		
		// add this to our list
		scrollListItems.Add( instance );
		
		return instance;
	}


	/// <summary>
	/// runs through the entire lsit and destroys all of the game objects
	/// </summary>
	private void ClearList()
	{
		rowIndex = 0;
		
		yOffset = initYOffset;
		ScrollListPanel.ResetPosition( );

		Debug.Log("Clearing list");
		foreach( GameObject listItem in scrollListItems )
		{
			Destroy( listItem );
		}
		
		scrollListItems = new List<GameObject>();
	}


	/// <summary>
	/// Updates the player view.
	/// </summary>
	private void UpdatePlayerView ()
	{
	}



	IEnumerator SwitchedList ()
	{
		// this will clear the list and make the pop in less wacky
		ClearList ();		

		yield return null;

		// show the new one!
		UpdateDisplayedList ();
		yield break;
	}


	#endregion

	/*********************************************************/
	#region events


	public void OnPlayerClicked ( GameObject buttonClicked )
	{
		// play the button sound
		GameHud.GetInstance.PlayButtonSound ();

		// get the button that was pressed
		GUIUserDescription userDesc = buttonClicked.GetComponent< GUIUserDescription > ( );
			
		// send this off to the facebook friend to play
		if ( userDesc && userDesc.fbUser != null )
		{ facebookInviteMenuHandler.SelectedUser ( userDesc.fbUser); }
	}


	public void OnBackClicked( )
	{
		// play the button sound
		GameHud.GetInstance.PlayButtonSound ();
		
		// call through the player
		facebookInviteMenuHandler.GoBack ();
	}
	

	public void OnPlayClicked( )
	{
		// play the button sound
		GameHud.GetInstance.PlayButtonSound ();
		
		// set the current list to play mode
		currentList = CurrentList.Play;
		StartCoroutine(SwitchedList());
	}
	
	
	public void OnInviteClicked( )
	{
		// play the button sound
		GameHud.GetInstance.PlayButtonSound ();
		
		// set the current list to invite mode
		currentList = CurrentList.Invite;
		StartCoroutine(SwitchedList());
	}
	

	/// <summary>
	/// after each keystroke from the search filter
	/// </summary>
	public void onAF ( )
	{
		currentList = CurrentList.Invite;

		UpdateListWithSearch();
	}
	

	#endregion
}
