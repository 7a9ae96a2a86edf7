/*
 * Creates a new server game for an invite or a challenge and reports the result with a short
 * on-screen message. SubmitInviteGame serializes the state and starts a BSCreateGameService; on
 * success, the caller's callback receives the new game. If creation fails because the opponent has
 * no account, the handler creates an invited user, may send a Facebook invite, and calls
 * SubmitInviteGame again with that user. Other failures end by quitting the invite.
 */
using UnityEngine;
using System.Collections;
using System;
using void_main;

public class VersusInviteHandler : MonoBehaviour
{
	private BSCreateGameService createGameService;

	private BSError lastCreateGameError;

	private BSCreateUserService createUserService;

	[NonSerialized]
	public BSUser opponent;

	[NonSerialized]
	public BSGame challengeGame;

	[NonSerialized]
	public GameState gameState;

	[NonSerialized]
	public Action<BSGame, GameState> finishedCallback;

	private string currentErrorMessage;

	private bool loading;

	private bool cancelInterstitial;

	/// <summary>
	/// Clears earlier errors and keeps the arguments in fields. The service replies through event
	/// handlers, and the retry after user creation reads these fields.
	/// </summary>
	public void SubmitInviteGame(BSUser opponent, BSGame challengeGame, GameState gameState, Action<BSGame, GameState> finishedCallback)
	{
		currentErrorMessage = null;
		lastCreateGameError = null;
		this.opponent = opponent;
		this.challengeGame = challengeGame;
		this.gameState = gameState;
		this.finishedCallback = finishedCallback;
		createGameService = base.gameObject.AddComponent<BSCreateGameService>();
		createGameService.OnCreateGameSuccess += CreateGameSuccess;
		createGameService.OnCreateGameFailure += CreateGameFailure;
		IGameStateSerializer serializer = GameStateSerializer.GetSerializer(gameState);
		byte[] data = serializer.Serialize(gameState);
		// With a challenge game, the opponent comes from challengeGame.OtherUser and the opponent
		// argument is not used.
		if (challengeGame != null)
		{
			createGameService.CreateGame(BSUserManager.Instance.CurrentUser, challengeGame.OtherUser, challengeGame, data);
		}
		else
		{
			createGameService.CreateGame(BSUserManager.Instance.CurrentUser, opponent, null, data);
		}
	}

	private void CreateGameSuccess(BSGame game)
	{
		createGameService = null;
		StartCoroutine(Finished("Submitted!", delegate
		{
			finishedCallback(game, gameState);
		}));
	}

	private void CreateGameFailure(BSError error)
	{
		Debug.LogError("Failed to create game: " + error);
		createGameService = null;
		lastCreateGameError = error;
		bool shouldRegister = ShouldTryRegister(error);
		if (shouldRegister)
		{
			Debug.LogError("Trying to create other user...");
			CreateOtherUser();
		}
		else
		{
			Debug.LogError("Not trying to create other user, just some straight up error...");
			StartCoroutine(Finished("Error: " + error.Message, delegate
			{
				GameMain.instance.QuitAfterInvite();
			}));
		}
	}

	private void CreateOtherUser()
	{
		BSUserDetails userDetails = new BSUserDetails();
		// Copies only the values the opponent actually has; UserUniq also fills Email.
		if (opponent.UserId.HasValue)
		{
			userDetails.UserId = opponent.UserId;
		}
		if (opponent.UserUniq != null)
		{
			userDetails.UserUniq = opponent.UserUniq;
			userDetails.Email = opponent.UserUniq;
		}
		if (opponent.Name != null)
		{
			userDetails.Name = opponent.Name;
		}
		createUserService = base.gameObject.AddComponent<BSCreateUserService>();
		createUserService.OnCreateUserSuccess += CreateUserSuccess;
		createUserService.OnCreateUserFailure += CreateUserFailure;
		createUserService.CreateInvitedUser(userDetails);
	}

	private void CreateUserSuccess(BSUser otherUser, string ignoreMe)
	{
		createUserService = null;
		opponent = otherUser;
		// A Facebook invite is sent only when the new user has a user id and the friends manager
		// reports they lack the app. cancelInterstitial records that this happened.
		if (otherUser.UserId.HasValue && !FacebookFriendsManager.instance.UserHasApp(otherUser.UserId.Value))
		{
			SocialManager.instance.DoFacebookInvite(otherUser.UserId);
			cancelInterstitial = true;
		}
		SubmitInviteGame(otherUser, challengeGame, gameState, finishedCallback);
	}

	private void CreateUserFailure(BSError error)
	{
		createUserService = null;
		// Shows the earlier create-game error text rather than the user-creation error, and falls
		// back to a fixed message when there is none.
		string message = ((lastCreateGameError == null) ? "Unable to create game" : lastCreateGameError.Message);
		StartCoroutine(Finished("Error: " + message, delegate
		{
			GameMain.instance.QuitAfterInvite();
		}));
	}

	/// <summary>
	/// Works like VersusGameOver.Finished but holds the message for one second.
	/// </summary>
	private IEnumerator Finished(string resultMessage, System.Action callback)
	{
		NewLoadPanel.On(resultMessage);
		float startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - startTime < 1f)
		{
			yield return null;
		}
		NewLoadPanel.Off();
		callback();
	}

	/// <summary>
	/// Registration is tried only for an opponent who has no uuid, when the error is a 400 whose
	/// message contains both "user" and "exist" in any case. For example, "User does not exist"
	/// qualifies, while a 400 saying "Bad request" does not.
	/// </summary>
	private bool ShouldTryRegister(BSError error)
	{
		if (opponent == null || opponent.Uuid != null)
		{
			return false;
		}
		if (error.ErrorCode == 400 && !string.IsNullOrEmpty(error.Message))
		{
			string lowerMessage = error.Message.ToLower();
			if (lowerMessage.IndexOf("user") != -1 && lowerMessage.IndexOf("exist") != -1)
			{
				return true;
			}
		}
		return false;
	}
}
