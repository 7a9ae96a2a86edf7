/*
 * Asks for a password reset by POSTing with no body to /password. The account is named in the
 * query string by either its user-unique string or its numeric id, and the success callback
 * receives no data.
 */
using MiniJSON;
public class BSResetPasswordService : BSPostService {

	public delegate void ResetPasswordSuccess();
	public ResetPasswordSuccess OnResetPasswordSuccess = () => {
	};
	
	public delegate void ResetPasswordFailure(BSError error);
	public ResetPasswordFailure OnResetPasswordFailure = (BSError error) => {
	};

	public BSResetPasswordService () {
	}
	

    //persistentData/password:
	public void ResetPassword(string userUniq)
	{
        ResetPassword("UserUniq", userUniq);
	}

	public void ResetPassword(ulong userId)
	{
        ResetPassword("UserId", userId.ToString());
	}

    private void ResetPassword(string queryStringKey, string queryStringValue)
    {
        // For example, ResetPassword(42UL) builds "/password?UserId=42". Only the value is
        // escaped; the key is a fixed literal.
        string subpath = "/password?" + queryStringKey + "=" + EscapeURIPathComponent(queryStringValue);
        ExecuteServiceCall (subpath, null);
    }

	protected override void OnData(byte[] data)
	{
		OnResetPasswordSuccess();
        base.OnData(data);
	}
	
	protected override void OnFailed(BSError error)
	{
		OnResetPasswordFailure(error);
	}
}
