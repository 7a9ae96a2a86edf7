/*
 * Looks up a single user by Uuid, UserUniq or numeric UserId without the secret header and passes
 * the parsed BSUser to the success delegate.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MiniJSON;

public class BSGetUserService : BSGetService {
	public BSGetUserService() {
	}
	
	public delegate void GetUserSuccess(BSUser user);

	public GetUserSuccess OnGetUserSuccess = 
		(BSUser user) => { };

	public delegate void GetUserFailure(BSError error);

	public GetUserFailure OnGetUserFailure = 
		(BSError error) => { };
	
	protected override void Configure() {
		expectingJSON = true;
	}

	public void GetUserByUuid(string uuid) {
		// The Uuid is escaped into the path, while the other two lookups send their key as a query
		// parameter on /user.
		ExecuteServiceCall("/user/" + EscapeURIPathComponent(uuid));
	}

	public void GetUserByUserUniq(string userUniq) {
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters["UserUniq"] = userUniq;
		ExecuteServiceCall("/user", parameters);
	}

	public void GetUserByUserId(UInt64 userId) {
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		// The numeric id travels as its decimal string.
		parameters["UserId"] = userId.ToString();
		ExecuteServiceCall("/user", parameters);
	}
	
	protected override void OnData(byte[] data) {
		string text = Encoding.UTF8.GetString(data);

		BSUser user = new BSUser(text);

		OnGetUserSuccess(user);
		base.OnData(data);
	}
	
	protected override void OnFailed(BSError error) {
		OnGetUserFailure(error);
	}
}
