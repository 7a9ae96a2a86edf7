/*
 * Sends a new game to the server, either as an invite to a chosen opponent or as a challenge tied
 * to an existing game, and reports the result through finishedCallback. Activate checks the inputs
 * and calls SubmitGame, which serializes gameState and hands it to a newly added create-game
 * service. A failure that looks like a missing user makes the handler register the opponent as an
 * invited user, and a Facebook invite may go out before SubmitGame runs again. Each ending shows a
 * result message for half a second through Finished before running the next step.
 */
using UnityEngine;
using System.Collections;

public class InviteSendMenuHandler : MonoBehaviour, IMenuHandler {
	public GenericLoadingMenuView view;
	private BSCreateGameService createGameService;
	private BSError lastCreateGameError;
	private BSCreateUserService createUserService;
	
	// Input
	public BSUser opponent;
	public BSGame challengeGame;
	public GameState gameState;
	
	public System.Action<BSGame,GameState> finishedCallback;

	private string currentErrorMessage;
	private bool loading;
	
	/// <summary>
	/// Set when a Facebook invite goes out, so a later create-game failure opens the game list
	/// without an interstitial; Activate clears it each time.
	/// </summary>
	private bool cancelInterstitial;
	
	public bool ShowBanners {
		get { return true; }
	}

	public bool CanUseBackButton {
		get { return false; }
	}

	public bool AddToMenuStack {
		get { return false; }
	}
	
	private void Awake()
	{
		gameObject.SetActive(false);
	}

	public void Activate()
	{
		gameObject.active = true;
		cancelInterstitial = false;
		view.UpdateMessage("Sending game invite...");
		view.Show();
		
		// A submit needs game state plus an opponent (invite) or a challenge game; anything else
		// falls back to the game list.
		if((opponent != null || challengeGame != null) && gameState != null) {
			SubmitGame();
		}
		else {
			MenuManager.Instance.OpenGameList();			
		}
	}
	
	public void Deactivate()
	{
		gameObject.active = false;
		view.Hide();
	}
	
	public void SubmitGame()
	{
		// Reset stuff
		currentErrorMessage = null;
		// Cleared so that CreateUserFailure only reports an error from this attempt's create-game
		// call.
		lastCreateGameError = null;
		
		// Set up service
		createGameService = gameObject.AddComponent<BSCreateGameService>();
		createGameService.OnCreateGameSuccess += CreateGameSuccess;
		createGameService.OnCreateGameFailure += CreateGameFailure;
		
		// Serialize game state
		IGameStateSerializer serializer = GameStateSerializer.GetSerializer(gameState);
		byte[] gameStateData = serializer.Serialize(gameState);
		
		// A challenge takes its opponent from challengeGame.OtherUser, so the opponent field is
		// not used on this path.
		if(challengeGame != null) {
			// Challenge
			createGameService.CreateGame(BSUserManager.Instance.CurrentUser, challengeGame.OtherUser, challengeGame, gameStateData, null);
		}
		else {
			// Invite
			createGameService.CreateGame(BSUserManager.Instance.CurrentUser, opponent, null, gameStateData, null);
		}
	}
	
	private void CreateGameSuccess(BSGame game)
	{
		createGameService = null;
		// After the pause, finishedCallback receives the created game and the state that was
		// submitted.
		StartCoroutine(Finished("Submitted!", delegate() {
			finishedCallback(game, this.gameState);
		}));
	}
	
	private void CreateGameFailure(BSError error)
	{
		Debug.LogError("Failed to create game: " + error);
		createGameService = null;
		
		// Save last error
		lastCreateGameError = error;
		
		// Check if the user exists
		bool shouldTryRegister = ShouldTryRegister(error);
		// Registration is tried only for failures that ShouldTryRegister accepts; success
		// resubmits the game, and failure shows the saved create-game error.
		if(shouldTryRegister) {
			CreateOtherUser();
		}
		else {
			StartCoroutine(Finished("Error: " + error.Message, delegate() {
				if(cancelInterstitial) {
					MenuManager.Instance.OpenGameList();
					return;
				}
				MenuManager.Instance.ShowInterstitial(() => {
					MenuManager.Instance.OpenGameList();
				});				
			}));
		}
	}
	
	private void CreateOtherUser()
	{
		BSUserDetails details = new BSUserDetails();
		// Only the fields the opponent actually has are copied, and UserUniq fills both UserUniq
		// and Email.
		if(opponent.UserId.HasValue) {
			details.UserId = opponent.UserId;
		}
		if(opponent.UserUniq != null) {
			details.UserUniq = opponent.UserUniq;
			details.Email = opponent.UserUniq;
		}
		if(opponent.Name != null) {
			details.Name = opponent.Name;
		}
		
		createUserService = gameObject.AddComponent<BSCreateUserService>();
		createUserService.OnCreateUserSuccess += CreateUserSuccess;
		createUserService.OnCreateUserFailure += CreateUserFailure;
		createUserService.CreateInvitedUser(details);
	}
	
	private void CreateUserSuccess(BSUser otherUser, string ignoreMe)
	{
		createUserService = null;
		// Replacing opponent means the retried SubmitGame and any later ShouldTryRegister check
		// both use the registered user.
		opponent = otherUser;
			
		FacebookFriendsManager facebookFriendsManager = MenuManager.Instance.gameObject.GetComponent<FacebookFriendsManager>();
		// A Facebook invite goes out only when the new user has a UserId and
		// FacebookFriendsManager says that user lacks the app; sending it also sets
		// cancelInterstitial.
		if(otherUser.UserId.HasValue) {
			bool isOnFacebook = facebookFriendsManager.UserHasApp(otherUser.UserId.Value);
			if(!isOnFacebook) {
				SocialManager.instance.DoFacebookInvite(otherUser.UserId);
				cancelInterstitial = true;
			}
		}
		
		// Try the game submit again
		SubmitGame();
	}
	
	private void CreateUserFailure(BSError error)
	{
		createUserService = null;
		
		// The create-game error that led to registration is shown when present, since that is the
		// failure the user first hit.
		string createGameMessage = lastCreateGameError != null ? lastCreateGameError.Message : "Unable to create game";
		
		// Show the last game error if possible
		StartCoroutine(Finished("Error: " + createGameMessage, delegate() {
			MenuManager.Instance.ShowInterstitial(() => {
				MenuManager.Instance.OpenGameList();
			});				
		}));
	}
	
	private IEnumerator Finished(string resultMessage, System.Action callback)
	{
		// Finished!
		view.UpdateMessage(resultMessage);
		float startTime = Time.realtimeSinceStartup;
		// Waits 0.5 s of real time, which Time.timeScale does not slow, so the result message
		// stays visible before callback runs.
		while(Time.realtimeSinceStartup - startTime < 0.5f) {
			yield return null;
		}
		callback();
	}
	
	private bool ShouldTryRegister(BSError error)
	{
		// Only an opponent without a Uuid is registered; if the user from CreateUserSuccess has a
		// Uuid, a second failure goes straight to the error path.
		if(opponent == null || opponent.Uuid != null) return false;
		
		if(error.ErrorCode == 400 && !string.IsNullOrEmpty(error.Message)) {
			// Error message contains "user" and "exist"
			string errorMessage = error.Message.ToLower();
			// The match ignores case: a 400 with "User does not exist" lowercases to text
			// containing both "user" and "exist", so this returns true.
			if(errorMessage.IndexOf("user") != -1 && errorMessage.IndexOf("exist") != -1) return true;
		}
		
		return false;
	}
}
