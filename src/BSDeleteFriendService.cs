/// <summary>
/// Deletes one friend through a delete call on a path built from the escaped user and friend uuids,
/// with the secret added and reauthentication on secret errors, then reports through callbacks that
/// start as empty delegates.
/// </summary>
public class BSDeleteFriendService : BSDeleteService
{
	public delegate void DeleteFriendSuccess();
	public delegate void DeleteFriendFailure(BSError error);
	
	public DeleteFriendSuccess OnDeleteFriendSuccess = delegate(){};
	public DeleteFriendFailure OnDeleteFriendFailure = delegate(BSError error){};
	
	protected override void Configure()
	{
		addSecret = true;
		reauthenticateOnSecretError = true;
	}

	public void DeleteFriend(BSUser user, string friendUuid)
	{
		string path = "/user/" + EscapeURIPathComponent(user.Uuid) + "/friends/" + EscapeURIPathComponent(friendUuid);
		ExecuteServiceCall( path );
	}
	
	/// <summary>
	/// The response body is ignored, so any data counts as success.
	/// </summary>
	protected override void OnData( byte[] data )
	{
		OnDeleteFriendSuccess.Invoke();
	}
	
	protected override void OnFailed(BSError error)
	{
		OnDeleteFriendFailure.Invoke(error);
	}
}
