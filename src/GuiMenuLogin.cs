using UnityEngine;

public class GuiMenuLogin : LoginMenuView
{

	/*********************************************************/
	#region unity inspector variables
	


	/// <summary>
	/// the email textbox
	/// </summary>
	public UIInput emailInput = null;

	/// <summary>
	/// the display name textbox
	/// </summary>
	public UIInput nameInput = null;

	/// <summary>
	/// the ok panel
	/// </summary>
	public GuiMenuOK okPanel = null;

	/// <summary>
	/// the waiting panel
	/// </summary>
	public GuiMenuWaiting waitingPanel = null;
	
	#endregion
	
	/*********************************************************/
	#region private variables
	
	// the email that was typed
	private string email;
	
	// the  handler for input
	private LoginMenuHandler loginMenuHandler = null;
	
	// the error message to display
	private string errorMessage;
	
	// the state of the screen
	private bool loading = false;
	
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
	#region public methods

	/// <summary>
	/// Show this instance.
	/// </summary>
	public void Show()
	{
		base.Show ();
	}
	
	#endregion

	#region public inherited methods

	/// <summary>
	/// Sets the handler.
	/// </summary>
	/// <param name='handler'>
	/// Handler.
	/// </param>
	public override void SetHandler( LoginMenuHandler handler )
	{
		loginMenuHandler = handler;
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
	public override void UpdateState( bool newLoading, string newErrorMessage )
	{
		errorMessage = ( newErrorMessage == null ? string.Empty : newErrorMessage );

		if ( errorMessage != string.Empty )
		{
			if ( loading && !newLoading )
			{ 
				// end the loading state and hide the waiting screen
				GameHud.GetInstance.HideLoadScreen ();
			}

			loading = newLoading;
		}
		else if ( newLoading || loading )
		{
			if ( loading && !newLoading )
			{ 
				// end the loading state and hide the waiting screen
				GameHud.GetInstance.HideLoadScreen ();
			}

			if ( newLoading )
			{ 
				// show the loading state and waiting screen
				GameHud.GetInstance.ShowLoadScreen ( string.Empty );
			}
			
			loading = newLoading;
		}
	}
	
	
	public override void PrefillInput ( string email, string name )
	{
		if ( email != null )
		{ emailInput.text = email; }
		
		if ( name != null )
		{ nameInput.text = name; }
	}

	#endregion
	

	/*********************************************************/
	#region events

	public void OnCloseClicked()
	{
		// play the button sound
		GameHud.GetInstance.PlayButtonSound ();

		loginMenuHandler.ExitForPassNPlay();
	}
	
	
	public void OnLoginClicked()
	{
		// play the button sound
		GameHud.GetInstance.PlayButtonSound ();

		// read the basic login
		loginMenuHandler.DoLogin ( emailInput.text, nameInput.text );
	}

	public void OnFacebookClicked()
	{
		// play the button sound
		GameHud.GetInstance.PlayButtonSound ();

		loginMenuHandler.DoFacebookLogin ( );
	}
	
	#endregion
}
