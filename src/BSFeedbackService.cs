/*
 * Sends a user's feedback message to the server with the secret header and one reauthentication
 * retry, then fires a parameterless success delegate.
 */
using System.Collections.Generic;

public class BSFeedbackService : BSPostService {
	public BSFeedbackService() {
	}
	
	public delegate void FeedbackSuccess();

	public FeedbackSuccess OnFeedbackSuccess = 
		() => { };

	public delegate void FeedbackFailure(BSError error);

	public FeedbackFailure OnFeedbackFailure = 
		(BSError error) => { };

	protected override void Configure() {
		addSecret = true;
		reauthenticateOnSecretError = true;
	}
	
	public void PostFeedback(BSUser user, string message) {
		string subpath = "/user/" + EscapeURIPathComponent(user.Uuid) + "/feedback";
		
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters["Message"] = message;
		
		ExecuteServiceCall(subpath, parameters);
	}
	
	/// <summary>
	/// The response body is not read, and no JSON check is made since Configure leaves
	/// expectingJSON off.
	/// </summary>
	protected override void OnData(byte[] data) {
		OnFeedbackSuccess();
		base.OnData(data);
	}
	
	protected override void OnFailed(BSError error) {
		OnFeedbackFailure(error);
	}
}
