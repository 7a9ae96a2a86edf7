using UnityEngine;

public class GuiMenuInvite : InviteListMenuView
{
	/*********************************************************/
	#region unity inspector variables


	/// <summary>
	/// Label for what the email you type is, text box.
	/// </summary>
	public UIInput emailInput = null;

	// the instance of the waiting panel
	public GuiMenuWaiting waitingPanel = null;
	
	/// <summary>
	/// The player name.
	/// </summary>
	public UILabel playerLabel = null;

	#endregion

	/*********************************************************/
	#region private variables


	/// <summary>
	/// the handler of this screen
	/// </summary>
	private InviteListMenuHandler inviteListMenuHandler = null;

	/// <summary>
	/// the loading state of the screen
	/// </summary>
	private bool loading = false;




	#endregion

	/*********************************************************/
	#region public inherited methods


	/// <summary>
	/// Sets the handler.
	/// </summary>
	/// <param name='handler'>
	/// Handler.
	/// </param>
	public override void SetHandler( InviteListMenuHandler handler )
	{
		inviteListMenuHandler = handler;
	}


	#endregion

	/*********************************************************/
	#region unity methods


	protected override void OnEnable()
	{
		string playTxt = "Player 1";
		if ( BSUserManager.Instance.CurrentUser != null )
		{
			playTxt = BSUserManager.Instance.CurrentUser.Name;	
		}
		
		playerLabel.text = playTxt;
		
		base.OnEnable();
	}
	
	#endregion

	/*********************************************************/
	#region inherited public methods

	/// <summary>
	/// Updates the state.
	/// </summary>
	/// <param name='newLoading'>
	/// New loading.
	/// </param>
	public override void UpdateState( bool newLoading )
	{
		loading = newLoading;		

		// start off loading
		if ( loading ) { GameHud.GetInstance.ShowLoadScreen( string.Empty ); }
		else { GameHud.GetInstance.HideLoadScreen( ); }
	}	
	
	#endregion

	/*********************************************************/
	#region events

	public void OnBackClicked( )
	{
		// play the button sound
		GameHud.GetInstance.PlayButtonSound ();

		// call the back
		inviteListMenuHandler.GoBack ();
	}

	public void OnStartGameClicked( )
	{
		// play the button sound
		GameHud.GetInstance.PlayButtonSound ();


		// send the message off
		inviteListMenuHandler.StartGame ( emailInput.text );
	}	
	
	
	public void OnRandomGameClicked( )
	{
		// play the button sound
		GameHud.GetInstance.PlayButtonSound ();

		// send the message off
		inviteListMenuHandler.StartRandom ( );
	}
	#endregion
}
