/*
 * Sends player feedback through a BSFeedbackService component that is added for each request and
 * destroyed when it ends. PostMessage creates and observes the service, and the service's success
 * or failure callback tears it down again. RefreshView turns whether a service exists into the
 * load-screen state and shows any stored error in the OK panel.
 */
using UnityEngine;

public class GuiMenuFeedback : UIPanelHelper
{
	/*********************************************************/
	#region unity inspector variables & instance fields

	public UIInput feedbackInput = null;
	public GuiMenuOK okPanel = null;
	public GuiMenuWaiting waitingPanel = null;

	#endregion

	/*********************************************************/
	#region private member variables

	private BSFeedbackService feedbackService = null;
	private string currentErrorMessage = null;

	#endregion

	/*********************************************************/
	#region public methods

	public void Show( )
	{
		// if we dont' have a user name, show a pop up and prompt them to log into facebook
		if ( null == BSUserManager.Instance )
		{
			// A null user manager means nobody is logged in, so the OK panel is shown instead of
			// this panel.
			okPanel.Show( "Wait a Sec!",  "You need to Login first so we know who you are" );
		}
		else
		{
			base.Show( );
		}
	}

	public void PostMessage( string message )
	{
		// A non-null service means a post is still pending, so repeated sends are dropped until a
		// callback clears the field.
		if ( feedbackService != null )
		{ return; }

		// Clear the previous error so that the refresh below does not reopen the error dialog.
		currentErrorMessage = null;

		feedbackService = gameObject.AddComponent< BSFeedbackService >( );
		ObserveFeedbackService( );

		feedbackService.PostFeedback( BSUserManager.Instance.CurrentUser, message );
		
		// The service now exists, so this refresh shows the load screen.
		RefreshView( );
	}

	public void Deactivate( )
	{
		// Deactivate stops observing and destroys any pending service before hiding.
		// FeedbackSuccess relies on it for that cleanup.
		gameObject.active = false;
		UnobserveFeedbackService( );
		Destroy( feedbackService );
		feedbackService = null;
		
		Hide( );
	}

	#endregion

	/*********************************************************/
	#region private methods

	private void RefreshView( )
	{
		// Loading is true exactly while a feedback service component exists.
		UpdateState( feedbackService != null, currentErrorMessage );
	}

	public void UpdateState( bool loading, string errorMessage )
	{
		if ( errorMessage != null )
		{
			okPanel.Show( "Error!", errorMessage );
		}
		else
		{
			okPanel.Hide( );
		}

		// show waiting
		if ( loading )
		{ GameHud.GetInstance.ShowLoadScreen( string.Empty ); }
		else
		{ GameHud.GetInstance.HideLoadScreen(); }
	}

	#endregion

	/*********************************************************/
	#region feedbackService

	void ObserveFeedbackService( )
	{
		if ( !feedbackService )
		{ return; }

		// Plain assignment replaces any handlers already on these delegates.
		feedbackService.OnFeedbackSuccess = new BSFeedbackService.FeedbackSuccess( FeedbackSuccess );
		feedbackService.OnFeedbackFailure = new BSFeedbackService.FeedbackFailure( FeedbackFailure );
	}

	void UnobserveFeedbackService( )
	{
		if ( !feedbackService )
		{ return; }

		feedbackService.OnFeedbackSuccess -= new BSFeedbackService.FeedbackSuccess( FeedbackSuccess );
		feedbackService.OnFeedbackFailure -= new BSFeedbackService.FeedbackFailure( FeedbackFailure );
	}	

	
	void FeedbackSuccess( )
	{
		okPanel.Show( "Success!", "Feedback recieved" );
		Deactivate( );
	}	

	void FeedbackFailure( BSError error )
	{
		Debug.Log ("FeedbackHandler: Unable to send feedback: " + error);

		// This is the same teardown as Deactivate, but the panel stays open. The error is kept so
		// the refresh shows it and hides the load screen.
		UnobserveFeedbackService( );
		Destroy( feedbackService );
		feedbackService = null;
		currentErrorMessage = error.Message;
		RefreshView( );
	}

	#endregion
	

	/*********************************************************/
	#region events
	
	public void OnSendClicked( )
	{
		// play the button sound
		GameHud.GetInstance.PlayButtonSound ();
		Debug.Log ("FeedbackHandler : OnSendClicked [" + feedbackInput.text + "]");
		
		PostMessage( feedbackInput.text);
			
		// PostMessage has already refreshed. This call also runs when PostMessage returned early
		// because a post was still pending.
		RefreshView( );
	}
	
	public void OnCloseClicked( )
	{
		// play the button sound
		GameHud.GetInstance.PlayButtonSound ();
		
		Deactivate( );	
	}

	#endregion
}
