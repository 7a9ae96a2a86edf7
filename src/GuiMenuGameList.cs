using UnityEngine;
using System.Collections.Generic;

public class GuiMenuGameList : GameListMenuView
{
	/*********************************************************/
	#region unity inspector variables


	// the ScrollList panel to get all the games onto
	public GameObject ScrollListPanel = null;

	// the instance of the game description prefab to put in the list
	public GameObject GameButtonPrefab = null;
	
	// the instance of the facebook user prefab to add to the list for invites
	public GameObject UserButtonPrefab = null;

	// the instance of the tab prefab
	public GameObject TabPrefab = null;

	#endregion

	/*********************************************************/
	#region private variables

	/// <summary>
	/// the error message to display
	/// </summary>
	private string errorMessage = string.Empty;

	/// <summary>
	/// the list of game objects that are in the list
	/// </summary>
	private List<GameObject> scrollListItems = new List<GameObject>();

	/// <summary>
	/// the max portrait allowed to be drawn
	/// </summary>
	private int maxPortraits = 15;

	/// <summary>
	/// the current game list synced with the handler
	/// </summary>
	private GameListMenuHandler.GameList currentGameList = null;

	/// <summary>
	/// the game list handler for input
	/// </summary>
	private GameListMenuHandler gameListMenuHandler = null;

	/// <summary>
	/// the loading state of the handler
	/// </summary>
	private bool loading = false;

	/// <summary>
	/// the row index of each item added
	/// </summary>
	private int rowIndex = 0;

	/// <summary>
	/// the number of portraits drawn
	/// </summary>
	private int portraitsDrawn = 0;


	#endregion

	/*********************************************************/
	#region unity methods

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}


	protected override void OnEnable()
	{
		base.OnEnable();
	}
	
	#endregion

	/*********************************************************/
	#region public inherited methods

	/// <summary>
	/// Sets the handler.
	/// </summary>
	/// <param name='handler'>
	/// Handler.
	/// </param>
	public override void SetHandler( GameListMenuHandler handler )
	{
		gameListMenuHandler = handler;
	}


	/// <summary>
	/// Updates the state.
	/// </summary>
	/// <param name='newLoading'>
	/// New loading.
	/// </param>
	/// <param name='newErrorMessage'>
	/// New error message.
	/// </param>
	public override void UpdateState( bool newLoading, bool isLoggedIn, string newErrorMessage, GameListMenuHandler.GameList gameList )
	{
		errorMessage = ( newErrorMessage == null ? string.Empty : newErrorMessage );
		loading = newLoading;
		currentGameList = gameList;


		// update the list showing
		if ( !loading && currentGameList != null )
		{
			// remove the current games so we can put on new ones
			ClearList();
			
			// show games which are your turn
			if ( currentGameList.YourTurnGames.Count > 0 )
			{
				AddTab ( "Your Turn" );
				
				foreach ( BSGame game in currentGameList.YourTurnGames )
				{
					// add a new game
					AddGame( game );
				}			
			}
			// show the right side thing. new game suggestion or invites
			else if ( currentGameList.SuggestedUsersType != GameListMenuHandler.SuggestedUsersType.None )
			{
				if ( currentGameList.SuggestedUsersType == GameListMenuHandler.SuggestedUsersType.NewGame )
				{
					AddTab ( "Suggested Games" );
				}
				else
				{
					AddTab ( "Invite Friends" );
				}
				
				foreach ( FacebookUser user in currentGameList.SuggestedUsers )
				{
					// just add a user to it
					AddUser( user );
				}		
			}
			
			
			// next games which are thier turn
			if ( currentGameList.TheirTurnGames.Count > 0 )
			{
				AddTab ( "Their Turn" );

				foreach ( BSGame game in currentGameList.TheirTurnGames )
				{
					AddGame( game );
				}
			}
	
			
			// last any game over games
			if ( currentGameList.GameOverGames.Count > 0 )
			{
				AddTab ( "Finished Games" );

				foreach ( BSGame game in currentGameList.GameOverGames )
				{
					AddGame( game );
				}
			}

		}

	}	
	

	/// <summary>
	/// Toggles the not connected message.
	/// </summary>
	/// <param name='toggle'>
	/// Toggle.
	/// </param>
	public override void ToggleNotConnectedMessage ( bool toggle )
	{
	}


	#endregion

	/*********************************************************/
	#region private methods


	/// <summary>
	/// adds a game object to the list
	/// </summary>
	/// <param name="prefab"></param>
	/// <returns></returns>
	private GameObject AddItem( GameObject prefab )
	{
		// spawn the instance of the prefab
		GameObject instance = NGUITools.AddChild( ScrollListPanel, prefab );
		
		// add it to the name
		instance.name = string.Format("{0:00000} - {1}", rowIndex, instance.name);
		
		// increase the index
		rowIndex ++;
		
		// add this to our list
		scrollListItems.Add( instance );


		// add to the panel
		UIGridOffset gridOffset = ScrollListPanel.gameObject.GetComponent< UIGridOffset >( );
		gridOffset.repositionNow = true;
		

		return instance;
	}


	/// <summary>
	/// adds a tab to the screen
	/// </summary>
	/// <param name="title"></param>
	void AddTab( string title )
	{
		GameObject tabGO = AddItem( TabPrefab );

		GUISectionHeader tab = tabGO.GetComponent<GUISectionHeader>();
		tab.SetTitle( title );

		float labelWidth = tab.Label.relativeSize.x * tab.Label.transform.localScale.x;
	}


	/// <summary>
	/// adds a game description to the screen
	/// </summary>
	/// <param name="game"></param>
	private void AddGame( BSGame game )
	{
		// create the instance
		GameObject newGO = AddItem( GameButtonPrefab );
		
		// add a click event for the game desc
		UIButtonMessage gameClick = newGO.GetComponent<UIButtonMessage>();
		gameClick.target = gameObject;
		gameClick.functionName = "OnGameClicked";
		
		// init the data for the game
		GUIGameDescription gg = newGO.GetComponent<GUIGameDescription>();
		portraitsDrawn += gg.InitData( game, portraitsDrawn < maxPortraits );
		
		
		// add a listener on the forfeit button
		UIButtonMessage forefitClick = gg.forfeitButton.GetComponent<UIButtonMessage>();
		forefitClick.target = gameObject;
		forefitClick.functionName = "OnForfeitClicked";
	}

	
	/// <summary>
	/// adds a user portrait to the screen
	/// </summary>
	/// <param name="user"></param>
	private void AddUser( FacebookUser user )
	{
		// create the GO
		GameObject newGO = AddItem( UserButtonPrefab );
		
		// add a click event for the game desc
		UIButtonMessage gameClick = newGO.GetComponent<UIButtonMessage>();
		gameClick.target = gameObject;
		gameClick.functionName = "OnUserClicked";
		
		// init the data
		GUIUserDescription gg = newGO.GetComponent<GUIUserDescription>();
		gg.InitData( user, portraitsDrawn < maxPortraits );
		
		// add to the total portraits drawn
		if ( portraitsDrawn < maxPortraits )
		{ portraitsDrawn ++; }
	}



	/// <summary>
	/// runs through the entire lsit and destroys all of the game objects
	/// </summary>
	private void ClearList()
	{
		rowIndex = 0;
		portraitsDrawn = 0;
		
		foreach( GameObject listItem in scrollListItems )
		{
			Destroy( listItem );
		}
		
		scrollListItems = new List<GameObject>();
	}

	
	#endregion

	/*********************************************************/
	#region events

	public void OnCloseClicked()
	{
		Debug.Log ("closing window");
		Hide ();
	}
	
	
	public void OnGameClicked( GameObject buttonClicked )
	{
		// get the button that was pressed
		GUIGameDescription gameBtn = buttonClicked.GetComponent< GUIGameDescription > ( );
		
		// send this game to the handler
		if ( gameBtn )
		{  gameListMenuHandler.GameSelected( gameBtn.game ); }
	}
	
	// we need to get the event from each item being dispatched
	public void OnForfeitClicked( GameObject buttonClicked )
	{
	}	
	
	
	public void OnUserClicked( GameObject buttonClicked )
	{
		Debug.Log ( "Pressed user: " + buttonClicked );
		
		// get the button that was pressed
		GUIUserDescription userBtn = buttonClicked.GetComponent< GUIUserDescription > ( );
		
		// send this off to the handler
		if ( userBtn != null && userBtn.fbUser != null )
		{ gameListMenuHandler.UserSelected( userBtn.fbUser); }

	}	
	
	
	public void OnLogoutClicked()
	{
		gameListMenuHandler.Logout();
		Hide ();
	}
	
	public void OnNewGameClicked()
	{
		Debug.Log ( "OnNewGameClicked" );
		gameListMenuHandler.NewGame();
	}
	
	public void OnRefreshClicked()
	{
		Debug.Log ( "OnRefreshClicked" );
		gameListMenuHandler.UserRequestedRefresh ( );
	}

	#endregion
}
