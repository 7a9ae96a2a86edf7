/*
 * Builds a player's arena record into a field dictionary and posts it to the player's arena path,
 * with at most one challenger identifier. The UTF-8 response text, or the error, is then handed to
 * the public callbacks. Configure turns the secret flag off, and each arena update turns it back
 * on before the call is made.
 */
using System.Collections.Generic;

public class BSArenaUserInfo
{
	public string Uuid = string.Empty;
	public int Version;
	public string Data = string.Empty;
	public string Name = string.Empty;
	public int Rank;
	public int userPower;
	public int completed;
	public int cheater;
}

public class BSArenaService : BSPostService
{
	public delegate void UpdateUserArenaDataSuccess(string jsonData);
	public delegate void UpdateUserArenaDataFailure(BSError error);
	
	/// <summary>
	/// Both callbacks start as empty delegates, so Invoke runs even when no listener is attached.
	/// </summary>
	public UpdateUserArenaDataSuccess OnUpdateUserArenaDataSuccess = delegate(string jsonData){};
	public UpdateUserArenaDataFailure OnUpdateUserArenaDataFailure = delegate(BSError error){};

	protected override void Configure()
	{
		addSecret = false; 
		reauthenticateOnSecretError = true;
		expectingJSON = true;
	}

	bool UsingSecret
	{
		set { addSecret = value; }
	}
	
	public void UpdateArenaData( BSArenaUserInfo info, string uuid=null, ulong? fbId=null, string friendEmail=null )
	{
		UsingSecret = true;
		
		Dictionary<string,object> dict = new Dictionary<string, object>();
		dict.Add("Data", info.Data);
		dict.Add("Name", info.Name);
		dict.Add("DeckVersion", info.Version);
		dict.Add("Rank", info.Rank);
		dict.Add("Strength", info.userPower);
		dict.Add("Completed", info.completed);
		dict.Add("Cheater", info.cheater);
		
		// Only the first challenger identifier that is given is sent: with both a uuid and an
		// email, only ChallengerUuid is added.
		if( uuid != null )
		{
			UnityEngine.Debug.Log( "BSArenaService, passing challenger uuid: " + uuid );
			dict.Add( "ChallengerUuid", uuid );
		}
		else if( fbId.HasValue )
		{
			UnityEngine.Debug.Log( "BSArenaService, passing challenger fb id: " + fbId );
			dict.Add( "ChallengerId", fbId );
		}
		else if( friendEmail != null )
		{
			UnityEngine.Debug.Log( "BSArenaService, passing challenger email: " + friendEmail );
			dict.Add( "ChallengerUniq", friendEmail );
		}
		
		string path = "/user/" + EscapeURIPathComponent(info.Uuid) + "/arena";
		ExecuteServiceCall( path, dict, null );
	}
	
	protected override void OnData(byte[] data)
	{	
		string s = System.Text.Encoding.UTF8.GetString( data );
		
		// Listeners get the decoded text before the base class handles the raw bytes.
		OnUpdateUserArenaDataSuccess.Invoke(s);
		base.OnData ( data );
	}
	
	protected override void OnFailed(BSError error)
	{
		OnUpdateUserArenaDataFailure.Invoke(error);
	}
}
