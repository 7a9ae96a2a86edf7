/*
 * Deletes one of a user's games, sending the secret and retrying once after reauthentication, and
 * reports the deleted game's Uuid.
 */
using MiniJSON;

public class BSDeleteGameService : BSDeleteService {
	public BSDeleteGameService() {
	}
	
	public delegate void DeleteGameSuccess(string uuid);

	public DeleteGameSuccess OnDeleteGameSuccess = 
		(string uuid) => { BSGamesManager.GameChanged(uuid, null); };

	public delegate void DeleteGameFailure(BSError error);

	public DeleteGameFailure OnDeleteGameFailure = 
		(BSError error) => { };
	
	/// <summary>
	/// Kept because OnData never reads the response body; it holds the Uuid from the latest
	/// DeleteGame call, which the success delegate receives.
	/// </summary>
	private string deletedUuid;

	protected override void Configure() {
		addSecret = true;
		reauthenticateOnSecretError = true;
	}
	
	public void DeleteGame(BSUser user, BSGame game) {
		string subpath = "/user/" + EscapeURIPathComponent(user.Uuid) + "/game/" + EscapeURIPathComponent(game.Uuid);
		this.deletedUuid = game.Uuid;
		ExecuteServiceCall(subpath);
	}
	
	protected override void OnData(byte[] data) {
		OnDeleteGameSuccess(deletedUuid);
	}
	
	protected override void OnFailed(BSError error) {
		OnDeleteGameFailure(error);
	}
}
