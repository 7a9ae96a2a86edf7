using System;
using UnityEngine;

public class GuiMenuNetworkFailure : UIPanelHelper
{
	public const string DEFAULT_MESSAGE = "Unable to connect to server, please check your connection and try again.";
	public UILabel label;
	public UIButton retryButton;
	public UIButton offlineButton;
	Action retryClickDelegate;
	Action offlineClickDelegate;

	/// <summary>
	/// called to show the panel, listening for settings changes
	/// </summary>
	public override void Show()
	{
		FetchSettings.SettingsChangedEvent += SettingsChanged;
		base.Show();
	}
	
	
	/// <summary>
	/// removes the listeners from the app
	/// </summary>
	public override void Hide()
	{
	    FetchSettings.SettingsChangedEvent -= SettingsChanged;
	    base.Hide();
	}
	
	public void Show( BSError error, Action clickDelegate )
	{
		label.text = GetMessage();
		retryClickDelegate = clickDelegate;
		offlineClickDelegate = null;
		
		this.Show();
	}
	
	public void Show( BSError error, Action clickDelegate, Action offlineDelegate )
	{
		label.text = GetMessage();
		retryClickDelegate = clickDelegate;
		offlineClickDelegate = offlineDelegate;
		
		this.Show();
	}
	
	#region events



	/// <summary>
	/// retry button clicked
	/// </summary>
	public void OnRetryClicked()
	{
		TriggerRetry();
	}
	
	
	/// <summary>
	/// offline button clicked
	/// </summary>
	public void OnOfflineClicked()
	{
		Hide();
		if ( offlineClickDelegate != null )
		{
			offlineClickDelegate();
		}
	}
	
	#endregion
	

	
	/// <summary>
	/// called when the app resumes from a pause, we need to not get stuck
	/// in the requesting state
	/// </summary>
	/// <param name='paused'>
	/// Application Paused.
	/// </param>
	public void OnApplicationPause( bool paused )
	{
		if ( !paused && gameObject.active )
		{
			TriggerRetry();
		}
	}
	
	
	void TriggerRetry()
	{
		Hide();
		if ( retryClickDelegate != null )
		{
			retryClickDelegate();
		}
	}

	string GetMessage()
	{
		if ( FetchSettings.GetInstance == null )
			return DEFAULT_MESSAGE;
		
		return FetchSettings.GetInstance.GetSetting<string>( DEFAULT_MESSAGE, "ServerMessage" );
	}
	
	void SettingsChanged()
	{
		if ( label.gameObject.active )
		{
			label.text = GetMessage();
		}
	}

}
