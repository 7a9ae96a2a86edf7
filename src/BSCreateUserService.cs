using System.Collections.Generic;
using System.Text;
using MiniJSON;

public class BSCreateUserService : BSPostService {
	public BSCreateUserService() {
	}
	
	public delegate void CreateUserSuccess(BSUser user, string password);

	public CreateUserSuccess OnCreateUserSuccess = 
		(BSUser user, string password) => { };

	public delegate void CreateUserFailure(BSError error);

	public CreateUserFailure OnCreateUserFailure = 
		(BSError error) => { };

	private bool creatingInvitedUser = false;

	protected override void Configure() {
		expectingJSON = true;
	}

	public void CreateUser(BSUserDetails details, BSCredentials credentials, bool isInvited = false) {
		Dictionary<string, object> parameters = new Dictionary<string, object>();

		// Details handles its own additive JSON construction
		details.AddToJSON(parameters);

		// Build headers from Credentials object
		Dictionary<string, string> headers = new Dictionary<string, string>();
		if (credentials != null) {
			headers = credentials.GetHeaders();
		}

		// Save this so we don't return the password (which will be null if user is invited)
		creatingInvitedUser = isInvited;

		if (isInvited) {

			// Invited users are "pre-verified", we can skip requiring verification codes
			parameters["Invited"] = true;

			// Send our secret value as referer, this allows future connections from the newly created
			// user account to signify this device created it
			headers.Add("X-Referer-Secret", BSUserManager.Instance.CurrentUserSecret);

			// Send our uuid as referer, this isn't tested
			// but gives us the ability to reliably trace upon who's invite a user was created
			headers.Add("X-Referer-UserUuid", BSUserManager.Instance.CurrentUser.Uuid);
		}

		ExecuteServiceCall("/user", parameters, headers);
	}

	public void CreateInvitedUser(BSUserDetails details) {
		CreateUser(details, null, true);
	}

	protected override void OnData(byte[] data) {
		string text = Encoding.UTF8.GetString(data);

		BSUser user = new BSUser(text);
		string password = request.response.headers.Get("X-Password");

		// If the user was invited, they don't get a password.
		if (string.IsNullOrEmpty(password) || creatingInvitedUser) {
			password = null;
		}

		OnCreateUserSuccess(user, password);
		base.OnData(data);
	}

	protected override void OnFailed(BSError error) {
		OnCreateUserFailure(error);
	}
}
