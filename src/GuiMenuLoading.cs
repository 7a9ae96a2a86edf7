using UnityEngine;
using System.Collections;

public class GuiMenuLoading : GenericLoadingMenuView
{
	/*********************************************************/
	#region public member variables

	public UILabel titleLabel = null;
	public UILabel bodyLabel = null;
	public UITweener[] lettersToTween = null;
	
	#endregion

	/*********************************************************/
	#region private members variables

	int currIdx = 0;

	#endregion
	
	void Start()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		StartCoroutine("LoadingTimeoutCheck");
	}
	
	
	private void OnDisable()
	{
		CancelInvoke();
		StopCoroutine("LoadingTimeoutCheck");
	}
	
	
	void AnimateLetters()
	{
		if ( lettersToTween.Length == 0 )
		{ return; }
		
		lettersToTween[currIdx].Play( true );
		
		currIdx ++;
		if ( currIdx > lettersToTween.Length-1 )
		{ currIdx = 0; }
	}
	
	
	public override void UpdateMessage(string message)
	{
		if ( bodyLabel )
		{ bodyLabel.text = message; }
	}
	
	public void Show( string title, string message )
	{
		if ( titleLabel )
		{ titleLabel.text = title; }
		
		if ( bodyLabel )
		{ bodyLabel.text = message; }
		
		Show ();
		
		
		base.StartCoroutine ("LoadingTimeoutCheck");
	}
	
	public void Hide()
	{
		base.Hide();
		
		base.StopCoroutine ("LoadingTimeoutCheck");
	}
	
	
	IEnumerator LoadingTimeoutCheck()
	{	
		// time out right away without an internet connection, otherwise after up to ten seconds
		int x = 0;
		while ( x < 10 )
		{
			if ( Application.internetReachability == NetworkReachability.NotReachable )
			{ break; }
			
			yield return new WaitForSeconds(1);
			x++;
		}
		
		// there's a race condition where GameHud will not be set before we need it to be checked
		// This is our way of letting GameHud load itself before we use it
		while ( GameHud.GetInstance == null )
		{
			yield return null;
		}

		GameHud.GetInstance.HideLoadScreen( );
		
		// notify the observer to kill the game
		if ( null != timeOutAction )
		{ timeOutAction(); }
		else
		{ Debug.LogError ( "No timeout action provided" ); }
	}


	#region events
	
	public void OnCloseClicked()
	{
		Debug.Log ("closing window");
		Hide ();
	}

	#endregion
		
}
