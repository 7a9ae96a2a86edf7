/*
 * Fetches a list of users from /users without the secret header and hands the parsed users to the
 * success delegate.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MiniJSON;

public class BSGetUsersService : BSGetService {
	public BSGetUsersService() {
	}
	
	public delegate void GetUsersSuccess(List<BSUser> users);

	public GetUsersSuccess OnGetUsersSuccess = 
		(List<BSUser> users) => { };

	public delegate void GetUsersFailure(BSError error);

	public GetUsersFailure OnGetUsersFailure = 
		(BSError error) => { };
	
	protected override void Configure() {
		expectingJSON = true;
	}

	public void GetUsers() {
		ExecuteServiceCall("/users");
	}
	
	protected override void OnData(byte[] data) {
		string text = Encoding.UTF8.GetString(data);
		
		List<object> dictionaryList = (List<object>)Json.Deserialize(text);
		
		// Capacity is the entry count, but only objects are kept, so the result can be shorter
		// than the JSON array; an empty array yields an empty list.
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
