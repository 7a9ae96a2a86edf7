/*
 * A modal message panel. Each Show variant sets its title and body labels, and an optional yes
 * delegate runs when the panel is closed.
 */
using UnityEngine;

public class GuiMenuOK : GenericDialog
{	
	/*********************************************************/
	#region unity inspector

	public UILabel titleLabel = null;
	public UILabel bodyLabel = null;
	
	#endregion

	
	/*********************************************************/
	#region private members

	// yes delegate
	OnYesClicked yesDelegate = null;
	
	#endregion
	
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
	
	public void Show( string title, string message )
	{
		Debug.Log ("GuiMenuOK:Show");
		// Drop any delegate left over from an earlier ShowOk or ShowYesNo, so that closing this
		// plain message runs nothing.
		yesDelegate = null;
		if ( titleLabel )
		{ titleLabel.text = title; }
		
		if ( bodyLabel )
		{ bodyLabel.text = message; }
		
		Show ();
	}


	public override void ShowYesNo( string title, string body, string yes, string no, OnYesClicked yesDel, OnNoClicked noDelegate )
	{
		if ( titleLabel )
		{ titleLabel.text = title; }
		
		if ( bodyLabel )
		{ bodyLabel.text = body; }
		
		// Only the yes delegate is stored. Closing the panel is the one action that runs it.
		yesDelegate = yesDel;
	
		
		
		Show ();
	}
	
	
	public override void ShowOk( string title, string body, string yes, OnYesClicked yesDel, bool showCharacterSprites = false, bool leaveUp = false, bool tween = false )
	{
		if ( titleLabel )
		{ titleLabel.text = title; }
		
		if ( bodyLabel )
		{ bodyLabel.text = body; }
		
		yesDelegate = yesDel;

		
		Show ();
	}


	public override void ShowNoButtons( string title, string body )
	{
		yesDelegate = null;
		if ( titleLabel )
		{ titleLabel.text = title; }
		
		if ( bodyLabel )
		{ bodyLabel.text = body; }
		
		
		Show ();
	}

	#endregion


	
	/*********************************************************/
	#region events

	public void OnCloseClicked()
	{
		// play the button sound
		if(GameHud.GetInstance!=null)
			GameHud.GetInstance.PlayButtonSound ();

		// The delegate runs before the panel is hidden and is not cleared here. It runs again on
		// the next close unless a later Show call replaces or clears it.
		Debug.Log ("GuiMenuOK:closing window");	

		// send the call off
		if ( yesDelegate != null )
		{ yesDelegate(); }
		
		// close the window
		Hide ();
	}

	#endregion
}
