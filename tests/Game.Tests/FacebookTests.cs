using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

public class FacebookTests : IDisposable
{
	// This run's own Facebook people (the game server and Facebook keep everyone who ever registered).
	static readonly string Tag = Guid.NewGuid().ToString("N").Substring(0, 5);
	static readonly string Ada = "Ada " + Tag, Bob = "Bob " + Tag, Cy = "Cy " + Tag;
	static readonly string Setting = Environment.GetEnvironmentVariable("GAME_FACEBOOK_USER");

	public void Dispose()
	{
		SocialManager.instance.DoFacebookLogout();
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_USER", Setting);
		CollectionTests.Clean();
	}

	// What this player has sent through Facebook's dialogs (shares and app requests), as Facebook keeps it.
	static List<Dictionary<string, string>> Posts()
	{
		string me = BSUserManager.Instance.CurrentUser.UserId.Value.ToString();
		JsonElement posts = JsonDocument.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "facebook.json"))).RootElement.GetProperty("posts");
		return JsonSerializer.Deserialize<List<Dictionary<string, string>>>(posts.GetRawText()).FindAll(p => p["from"] == me);
	}

	// A new phone whose Facebook account is the first of these people (the others its friends), logged in to Facebook and the game.
	static BSUser FacebookPhone(string people)
	{
		TestSetup.FreshEngine();
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_USER", people);
		Prime31.FacebookAndroid.logout();
		CollectionTests.Clean();
		KeychainPrefs.SetInt("FrstPlayed", 1);
		AccountTests.Start(false);
		NewOptionsPanel.instance.FacebookButtonClicked();
		AccountTests.Until(() => BSUserManager.Instance.CurrentUser.UserId.HasValue && FacebookFriendsManager.instance.FriendsWithApp != null);
		return BSUserManager.Instance.CurrentUser;
	}

	// The stand-in's Facebook user and friend, unless the setting names others.
	[ModuleInitializer]
	internal static void Init()
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_FACEBOOK_USER")))
		{
			Environment.SetEnvironmentVariable("GAME_FACEBOOK_USER", "Ada Lovelace;Bob Byte");
		}
	}

	[Fact]
	public void FacebookLoginUpgradesTheGuestWithItsFacebookId()
	{
		AccountTests.NewPhone();
		BSUser guest = BSUserManager.Instance.CurrentUser;
		try
		{
			NewOptionsPanel.instance.FacebookButtonClicked();
			AccountTests.Until(() => LoginManager.instance.IsLoggedInFb());
			Assert.True(LoginManager.instance.IsLoggedInFb());
			Assert.Equal(guest.Uuid, BSUserManager.Instance.CurrentUser.Uuid);
			Assert.True(BSUserManager.Instance.CurrentUser.UserId.HasValue);
		}
		finally
		{
			SocialManager.instance.DoFacebookLogout();
		}
	}

	[Fact]
	public void FriendsWithTheGameAreListedAndChallengedAndANewOneIsSuggested()
	{
		ulong bob = FacebookPhone(Bob + ";" + Ada).UserId.Value;
		// Ada's Facebook game panel lists Bob; a tap on him starts a challenge, whose first turn makes a game with him on the server.
		FacebookPhone(Ada + ";" + Bob);
		NewChooseGameTypePanel.instance.OnFbGameClicked();
		Transform list = FacebookOpponentsPanel.instance.scrollListGrid.transform;
		AccountTests.Until(() => list.childCount > 0 && FacebookOpponentsPanel.instance.isShowing);
		EngineHost.Frames(10);
		FBUserButton row = list.GetChild(0).GetComponent<FBUserButton>();
		Assert.Equal(Bob, row.fbUser.FacebookName);
		row.SendMessage("OnClick");
		AccountTests.Until(() => GameMain.instance.currentGameMode is VersusGameMode);
		Assert.Equal(bob, GameState.multiplayerSession.Opponent.UserId);
		EngineHost.Frames(120);
		BattleTests.Discard(1);
		AccountTests.Until(() => GameState.multiplayerSession.Game != null);
		Assert.Equal(bob, GameState.multiplayerSession.Game.OtherUserId);
		TestSetup.NoExceptions();
		// Cy has since joined: the next start finds a new friend with the game and offers to challenge Cy.
		EngineHost.Pause(true);
		Environment.SetEnvironmentVariable("GAME_FACEBOOK_USER", Ada + ";" + Bob + ";" + Cy);
		AccountTests.Start(true);
		AccountTests.Until(() => NewGenericDialog.instance.titleLabel.text == "Challenge New Friend?");
		Assert.Contains(Cy, NewGenericDialog.instance.bodyLabel.text);
	}

	[Fact]
	public void InviteLikeAndShareReachFacebook()
	{
		FacebookPhone(Ada + ";" + Bob);
		// The Facebook game panel's invite sends the game's app request, with the invitation the settings give.
		NewChooseGameTypePanel.instance.OnFbGameClicked();
		FacebookOpponentsPanel.instance.OnInviteClicked();
		EngineHost.Frames(3);
		Assert.Equal(FetchSettings.GetInstance.GetSetting<string>("You've been challenged to a game in Mines & Magic!", "InviteMessage"), Posts().Find(p => p["kind"] == "apprequests")["message"]);
		// The like button (shown once logged in to Facebook) likes the page for good; the game reads the like back.
		FbLikeButton.Instance.SendMessage("OnClick");
		EngineHost.Frames(3);
		Assert.False(FbLikeButton.Instance.gameObject.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("FBLikeTriggered"));
		bool liked = false;
		SocialManager.instance.CheckLike(l => liked = l);
		EngineHost.Frames(3);
		Assert.True(liked);
		// A level-up victory offers a share; with the session gone it logs in first, posts, and the offer goes.
		Prime31.FacebookAndroid.logout();
		SmartDefeatScreen end = VictoryDefeat.instance.smartDefeat;
		end.gameObject.SetActive(true);
		end.SetVictoryMessage(new VictoryDefeat.CurrencyInformation(), PlayerLevelManager.Instance.GetLevelupRewardData(4));
		Assert.True(end.fbShareButton.activeSelf);
		end.SendMessage("DoFacebookShare");
		EngineHost.Frames(5);
		Assert.Contains("reached level 4!", Posts().Find(p => p["kind"] == "share")["description"]);
		Assert.False(end.fbShareButton.activeSelf);
	}

	// The best run posted to Facebook, once Facebook has answered.
	static long Post(long score)
	{
		FBScoreManager scores = SocialManager.instance.GetComponent<FBScoreManager>();
		scores.ReportScore(score);
		EngineHost.Frames(5);
		string me = BSUserManager.Instance.CurrentUser.UserId.Value.ToString();
		return JsonDocument.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "facebook.json"))).RootElement.GetProperty("scores").GetProperty(me).GetInt64();
	}

	[Fact]
	public void OnlyABetterRunIsPostedAndFriendsBestRunsBecomeTombstones()
	{
		FacebookPhone(Bob + ";" + Ada);
		Post(500);
		FacebookPhone(Cy + ";" + Ada);
		Post(300);
		FacebookPhone(Ada + ";" + Bob + ";" + Cy);
		Assert.Equal(200, Post(200));
		Assert.Equal(200, Post(150));
		Assert.Equal(250, Post(250));
		// During a run each friend's best distance shows as a tombstone once it is passed, highest last; a new run starts over.
		LeaderboardManager board = LeaderboardManager.GetInstance;
		Assert.Equal(new[] { null, Cy, null, Bob, null, Cy }, new[] { 100f, 350f, 400f, 600f, 700f, 320f }.Select(d => board.CheckForFriendsScore(d)));
	}
}
