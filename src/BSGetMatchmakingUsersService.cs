/*
 * Fetches the users offered for matchmaking, without the secret header, and passes them as a list
 * to the success delegate.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MiniJSON;

public class BSGetMatchmakingUsersService : BSGetService {
	public BSGetMatchmakingUsersService() {
	}
	
	public delegate void GetMatchmakingUsersSuccess(List<BSUser> users);

	public GetMatchmakingUsersSuccess OnGetUsersSuccess = 
		(List<BSUser> users) => { };

	public delegate void GetMatchmakingUsersFailure(BSError error);

	public GetMatchmakingUsersFailure OnGetUsersFailure = 
		(BSError error) => { };
	
	protected override void Configure() {
		expectingJSON = true;
	}

	public void GetUsers() {
		ExecuteServiceCall("/users/matchmaking");
	}
	
	protected override void OnData(byte[] data) {
		string text = Encoding.UTF8.GetString(data);
		
		// The body must deserialize to a JSON array; the expectingJSON check only confirms it is
		// wrapped in braces or brackets, and array entries that are not objects are dropped.
		List<object> dictionaryList = (List<object>)Json.Deserialize(text);
		
		List<BSUser> users = new List<BSUser>(dictionaryList.Count);
		
		foreach (object obj in dictionaryList)
		{
			Dictionary<string, object> dictionary = obj as Dictionary<string, object>;
			if (dictionary != null)
			{
				users.Add(new BSUser(dictionary));
			}
		}
		
		OnGetUsersSuccess(users);
		base.OnData(data);
	}

	protected override void OnFailed(BSError error) {
		OnGetUsersFailure(error);
	}
}
