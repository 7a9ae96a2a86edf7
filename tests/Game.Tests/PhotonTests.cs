/*
 * Checks the turn signal between two phones in a Photon room. Bob's phone starts a versus game
 * with a new email user, Eve; her phone logs in, accepts and plays round 2. The test then stores a
 * round-3 state for Bob on the game server over HTTP and calls the YourTurn RPC, and Eve's game
 * must reload to round 3 and show "Opponent Played!". The constructor and Dispose leave any open
 * room.
 */
using System.Net.Http;
using System.Text;
using UnityEngine;
using Xunit;

public class PhotonTests : System.IDisposable
{
	// A phone starts outside any room; earlier tests' phones may have left one open in this process.
	public PhotonTests()
	{
		if (PhotonNetwork.room != null) PhotonNetwork.LeaveRoom();
	}

	public void Dispose()
	{
		CollectionTests.Clean();
		if (PhotonNetwork.room != null) PhotonNetwork.LeaveRoom();
	}

	[Fact]
	public void TheOpponentsTurnSignalReloadsTheGameInTheRoom()
	{
		// A random suffix gives each run its own email user.
		string email = "eve" + System.Guid.NewGuid().ToString("N").Substring(0, 6) + "@example.com";
		AccountTests.NewPhone();
		BSUser bob = BSUserManager.Instance.CurrentUser;
		// Kept now because the current user becomes Eve below, while the PUT must be sent as Bob.
		string bobSecret = BSUserManager.Instance.CurrentUserSecret;
		VersusTests.FirstTurn(email);
		AccountTests.Until(() => GameState.multiplayerSession.Game != null && PhotonNetwork.room != null);
		string uuid = GameState.multiplayerSession.Game.Uuid;
		// The room is named after the game's uuid, so both phones that open the game meet in it.
		Assert.Equal(uuid, PhotonNetwork.room.name);
		VersusGameOver.OnGameSubmitted = delegate { };

		// Eve opens the game in the same room and plays her turn; her own signal doesn't reload her game.
		AccountTests.NewPhone();
		NewLoginPanel.instance.Show();
		AccountTests.Type("emailInput", email);
		NewLoginPanel.instance.OnLoginClicked();
		AccountTests.Until(() => BSUserManager.Instance.LoggedIn && BSUserManager.Instance.CurrentUser.Email == email);
		NewAsyncGameMenu.instance.GameSelected(VersusTests.Games()[0]);
		AccountTests.Until(() => GameState.multiplayerSession != null && GameState.multiplayerSession.SessionState == MultiplayerSession.State.Invited);
		EngineHost.Frames(60);
		GuiMenuOKCancel dialog = VersusGameMode.instance.dialog;
		dialog.OnOkClicked();
		EngineHost.Frames(120);
		GameState.instance.SetCurrentRound(2);
		VersusGameOver.instance.OnRoundOver(false, false);
		AccountTests.Until(() => VersusTests.Games()[0].GetSublist() == BSGameExtensions.Sublist.TheirTurn);
		Assert.Equal(2, GameState.instance.GetCurrentRound());
		// Her own turn left the OK/Cancel dialog hidden: no reload happened.
		Assert.False(dialog.transform.GetChild(0).gameObject.activeSelf);

		// Bob's phone submits his turn to the server and signals the room as its VersusPhotonManager does.
		GameState.instance.SetCurrentRound(3);
		string data = BSUtil.PackData(GameStateSerializer.GetSerializer(GameState.instance).Serialize(GameState.instance));
		// Round 3 goes only into the packed data; the live state is put back to 2, so reaching 3
		// later proves a reload from the server.
		GameState.instance.SetCurrentRound(2);
		using (HttpClient http = new HttpClient())
		{
			HttpRequestMessage put = new HttpRequestMessage(HttpMethod.Put, TestSetup.Server.BaseUrl + "/" + BSBaseService.SERVICE_APPNAME() + "/user/" + bob.Uuid + "/game/" + uuid);
			put.Headers.Add("X-Secret", bobSecret);
			put.Content = new StringContent(MiniJSON.Json.Serialize(new System.Collections.Generic.Dictionary<string, object> { { "Data", data } }), Encoding.UTF8, "application/json");
			Assert.True(http.Send(put).IsSuccessStatusCode);
		}
		// The RPC names Bob as the sender and goes to all clients, Eve's included.
		PhotonView.Get(VersusPhotonManager.instance).RPC("YourTurn", PhotonTargets.All, bob.Uuid);
		AccountTests.Until(() => GameState.instance.GetCurrentRound() == 3);
		Assert.Equal(3, GameState.instance.GetCurrentRound());
		Assert.True(dialog.transform.GetChild(0).gameObject.activeSelf);
		Assert.Equal("Opponent Played!", dialog.titleLabel.text);
	}
}
