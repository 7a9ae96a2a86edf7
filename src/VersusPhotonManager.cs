/*
 * Keeps the two versus players in a shared Photon room named after the game uuid and relays turn
 * events between them as RPCs. Connecting runs ConnectUsingSettings, then OnConnectedToMaster
 * creates the room, and OnJoinedRoom announces PlayerConnected. CheckIfPhotonConnected re-enters
 * this chain at whichever step is missing. Messages sent while disconnected are queued by flag and
 * resent on joining. A received YourTurn reloads the game from the server and sets up the players
 * with whose move it is.
 */
using UnityEngine;
using void_main;

public class VersusPhotonManager : Photon.MonoBehaviour
{
	private PhotonView myPhotonView;

	private VersusGameMode currentVersusGame;

	private bool yourTurnQueued;

	private bool turnPlayedQueued;

	/// <summary>
	/// Only controls Debug logging; no other behaviour reads it.
	/// </summary>
	private bool debugMode = true;

	public static VersusPhotonManager instance;

	private void Awake()
	{
		instance = this;
		// With lobby auto-join off, a new connection stops at the master server and raises
		// OnConnectedToMaster, which is where the room gets created.
		PhotonNetwork.autoJoinLobby = false;
		// -1 is Unity's never-sleep value, so the screen stays on. OnApplicationPause sets it
		// again on resume.
		Screen.sleepTimeout = -1;
		myPhotonView = PhotonView.Get(this);
		// A fixed view id lets both clients address their RPCs to the same view.
		myPhotonView.viewID = new PhotonViewID(11, myPhotonView.owner);
	}

	public void StartPhoton(VersusGameMode currVersusGame)
	{
		currentVersusGame = currVersusGame;
		if (debugMode)
		{
			Debug.LogError("PHOTON - call CheckIfPhotonConnected()");
		}
		CheckIfPhotonConnected();
	}

	[RPC]
	private void YourTurn(string justFinishedUserUuid)
	{
		if (!GameMain.instance.IsChallenge())
		{
			return;
		}
		if (justFinishedUserUuid != BSUserManager.Instance.CurrentUser.Uuid)
		{
			if (debugMode)
			{
				Debug.Log("[VersusPhotonManager] - Received 'YourTurn' RPC, my view id = " + myPhotonView.viewID.ID + " " + GetRoom());
			}
			GameMain.HideWaiting();
			RefreshServer();
		}
	}

	[RPC]
	private void PlayerPlayed(string uuidThatPlayed)
	{
		if (!GameMain.instance.IsChallenge())
		{
			return;
		}
		if (uuidThatPlayed != BSUserManager.Instance.CurrentUser.Uuid)
		{
			if (debugMode)
			{
				Debug.Log("[VersusPhotonManager] - Opponent played a card, my view id = " + myPhotonView.viewID.ID + " " + GetRoom());
			}
			// Restarts the opponent's countdown at 15 seconds each time they play a card.
			if (RoundTimerDisplay.opponentTimer != null)
			{
				RoundTimerDisplay.opponentTimer.RestartTimer(15f);
			}
		}
	}

	[RPC]
	private void PlayerConnected()
	{
		if (!GameMain.instance.IsChallenge())
		{
			return;
		}
		if (debugMode)
		{
			Debug.LogError("[VersusPhotonManager] - PHOTON: Received 'PlayerConnected' RPC, my view id = " + myPhotonView.viewID.ID);
		}
		CheckConnectState();
	}

	public void SendEndTurnMessage()
	{
		if (!PhotonNetwork.connected)
		{
			if (debugMode)
			{
				Debug.LogError("[VersusPhotonManager] - Not connected to photon! Try reconnecting");
			}
			// Sets a flag so that OnJoinedRoom resends this message once the reconnect reaches a
			// room.
			yourTurnQueued = true;
			PhotonNetwork.ConnectUsingSettings("v1.0");
			return;
		}
		yourTurnQueued = false;
		if (debugMode)
		{
			Debug.LogError("[VersusPhotonManager] - Sending 'YourTurn' RPC on photon view with id = " + myPhotonView.viewID.ID + ", turn ended by uuid " + BSUserManager.Instance.CurrentUser.Uuid + " " + GetRoom());
		}
		myPhotonView.RPC("YourTurn", PhotonTargets.All, BSUserManager.Instance.CurrentUser.Uuid);
	}

	public void SendPlayedMessage()
	{
		if (!PhotonNetwork.connected)
		{
			if (debugMode)
			{
				Debug.LogError("[VersusPhotonManager] - Not connected to photon! Try reconnecting");
			}
			turnPlayedQueued = true;
			PhotonNetwork.ConnectUsingSettings("v1.0");
			return;
		}
		turnPlayedQueued = false;
		if (debugMode)
		{
			Debug.LogError("[VersusPhotonManager] - Sending 'TurnPlayed' RPC on photon view with id = " + myPhotonView.viewID.ID + ", turn ended by uuid " + BSUserManager.Instance.CurrentUser.Uuid + " " + GetRoom());
		}
		myPhotonView.RPC("PlayerPlayed", PhotonTargets.All, BSUserManager.Instance.CurrentUser.Uuid);
	}

	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
	}

	/// <summary>
	/// A failed create falls back to joining the room with the same game uuid.
	/// </summary>
	private void OnPhotonCreateRoomFailed()
	{
		if (debugMode)
		{
			Debug.LogError("[VersusPhotonManager] - Photon callback message: OnPhotonCreateRoomFailed() called, now just try to join room with game uuid: " + GameState.multiplayerSession.Game.Uuid);
		}
		PhotonNetwork.JoinRoom(GameState.multiplayerSession.Game.Uuid);
	}

	private void OnCreatedRoom()
	{
		if (debugMode)
		{
			Debug.LogError("[VersusPhotonManager] - Photon callback message: OnCreatedRoom() called, now try to join room with game uuid: " + GameState.multiplayerSession.Game.Uuid);
		}
		PhotonNetwork.JoinRoom(GameState.multiplayerSession.Game.Uuid);
	}

	private void OnPhotonPlayerDisconnected()
	{
		if (debugMode)
		{
			Debug.LogError("[VersusPhotonManager] - OnPhotonPlayerDisconnected");
		}
		CheckConnectState();
	}

	private void OnPhotonPlayerConnected()
	{
		if (debugMode)
		{
			Debug.LogError("[VersusPhotonManager] - OnPhotonPlayerConnected");
		}
		CheckConnectState();
	}

	private void OnJoinedRoom()
	{
		if (debugMode)
		{
			Debug.LogError("[VersusPhotonManager] - OnJoinedRoom " + GetRoom());
		}
		// Each flag is cleared before its message is resent. The client is connected now, so each
		// message goes out at once instead of queuing again.
		if (yourTurnQueued)
		{
			yourTurnQueued = false;
			SendEndTurnMessage();
		}
		if (turnPlayedQueued)
		{
			turnPlayedQueued = false;
			SendPlayedMessage();
		}
		// Tells every client in the room, including this one, to run CheckConnectState.
		myPhotonView.RPC("PlayerConnected", PhotonTargets.All);
	}

	public void OnConnectedToPhoton()
	{
		if (debugMode)
		{
			Debug.LogError("[VersusPhotonManager] - OnConnectedToPhoton " + GetRoom());
		}
	}

	private void OnConnectedToMaster()
	{
		if (debugMode)
		{
			Debug.LogError("[VersusPhotonManager] - OnConnectedToMaster, now attempt to create room, current room is " + GetRoom());
		}
		// Creates a room only when a server game exists. A new invite's room is created instead
		// through CheckIfPhotonConnected, using the uuid it is passed.
		if (GameState.multiplayerSession != null && GameState.multiplayerSession.Game != null)
		{
			if (debugMode)
			{
				Debug.LogError("[VersusPhotonManager] - OnConnectedToMaster,  create room with game uuid " + GameState.multiplayerSession.Game.Uuid);
			}
			PhotonNetwork.CreateRoom(GameState.multiplayerSession.Game.Uuid, false, true, 2);
		}
	}

	/// <summary>
	/// Repairs the first missing step. If not connected, it starts a reconnect. If connected but
	/// not in a room, it creates a room named after the session game, or after uuid for a new
	/// invite. If in a room with a different name, it leaves and joins the game's room.
	/// </summary>
	public void CheckIfPhotonConnected(string uuid = null)
	{
		if (!PhotonNetwork.connected)
		{
			if (debugMode)
			{
				Debug.LogError("[VersusPhotonManager] - CheckIfPhotonConnected: Lost connection to photon! Try reconnecting");
			}
			PhotonNetwork.ConnectUsingSettings("v1.0");
		}
		else if (PhotonNetwork.room == null)
		{
			if (debugMode)
			{
				Debug.LogError("[VersusPhotonManager] - CheckIfPhotonConnected: Got kicked out of photon room? Try rejoining");
			}
			if (GameState.multiplayerSession != null && GameState.multiplayerSession.Game != null)
			{
				if (debugMode)
				{
					Debug.LogError("[VersusPhotonManager] - CheckIfPhotonConnected: Create room with game uuid " + GameState.multiplayerSession.Game.Uuid);
				}
				PhotonNetwork.CreateRoom(GameState.multiplayerSession.Game.Uuid, false, true, 2);
			}
			else if (GameState.multiplayerSession != null && (int)GameState.multiplayerSession.SessionState == 0)
			{
				if (debugMode)
				{
					Debug.LogError("[VersusPhotonManager] - Create photon room for new invite with game uuid " + uuid);
				}
				if (uuid != null)
				{
					PhotonNetwork.CreateRoom(uuid, false, true, 2);
				}
			}
			else if (debugMode)
			{
				Debug.LogError("[VersusPhotonManager] - NOT IN VERSUS GAME");
			}
		}
		else
		{
			if (debugMode)
			{
				Debug.LogError("[VersusPhotonManager] - room is not null, already in a room, room name = " + PhotonNetwork.room.name);
			}
			if (GameState.multiplayerSession != null && GameState.multiplayerSession.Game != null)
			{
				if (debugMode)
				{
					Debug.LogError("[VersusPhotonManager] - current game uuid = " + GameState.multiplayerSession.Game.Uuid);
				}
				if (PhotonNetwork.room.name != GameState.multiplayerSession.Game.Uuid)
				{
					if (debugMode)
					{
						Debug.LogError("[VersusPhotonManager] - in wrong room, attempt to create/join correct one ");
					}
					PhotonNetwork.LeaveRoom();
					PhotonNetwork.JoinRoom(GameState.multiplayerSession.Game.Uuid);
				}
				else if (debugMode)
				{
					Debug.LogError("[VersusPhotonManager] - already in correct room!  ");
				}
			}
			else if (debugMode)
			{
				Debug.LogError("[VersusPhotonManager] - no current game!  ");
			}
		}
	}

	/// <summary>
	/// Only acts while a session game exists. On resume it reconnects, or joins the room, or, if
	/// already in the room, sends PlayerConnected so the other client checks its state. On pause it
	/// leaves the room.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		if (!paused)
		{
			Screen.sleepTimeout = -1;
		}
		if (!paused && GameState.multiplayerSession != null && GameState.multiplayerSession.Game != null)
		{
			if (!PhotonNetwork.connected)
			{
				if (debugMode)
				{
					Debug.Log("[VersusPhotonManager] - OnApplicationPause: Not connected to photon! Try reconnecting");
				}
				PhotonNetwork.ConnectUsingSettings("v1.0");
			}
			else if (PhotonNetwork.room == null)
			{
				if (debugMode)
				{
					Debug.Log("[VersusPhotonManager] - OnApplicationPause: join room with game uuid " + GameState.multiplayerSession.Game.Uuid);
				}
				PhotonNetwork.JoinRoom(GameState.multiplayerSession.Game.Uuid);
			}
			else
			{
				myPhotonView.RPC("PlayerConnected", PhotonTargets.All);
			}
		}
		else if (paused && GameState.multiplayerSession != null && GameState.multiplayerSession.Game != null)
		{
			PhotonNetwork.LeaveRoom();
		}
	}

	private string GetRoom()
	{
		if (PhotonNetwork.room == null)
		{
			return "[ROOM IS NULL]";
		}
		return "[ROOM IS " + PhotonNetwork.room.name + "]";
	}

	public void RefreshServer()
	{
		Debug.LogError("PHOTON: RefreshServer()");
		ReloadGame.instance.LoadGame(GameState.multiplayerSession.Game, OnRefreshSucess, OnRefreshFailed);
	}

	public void OnRefreshSucess()
	{
		// The local player moves when player one is on an even round or player two is on an odd
		// round. For example, player one in round 2 gets true, and player two in round 2 gets
		// false.
		bool isEvenRound = GameState.instance.GetCurrentRound() % 2 == 0;
		bool isPlayerOne = BSUserManager.Instance.CurrentUser.Uuid == GameState.multiplayerSession.Game.UuidOne;
		currentVersusGame.SetupPlayers((isPlayerOne && isEvenRound) || (!isPlayerOne && !isEvenRound), GameState.instance.GetByteData());
	}

	public void OnRefreshFailed()
	{
		if (debugMode)
		{
			Debug.LogError("[VersusPhotonManager] - OnRefreshFailed: waiting panel shown again, its refresh button retries");
		}
		GameMain.ShowWaiting();
	}

	/// <summary>
	/// Only logs while in a room. Without a room it runs the full CheckIfPhotonConnected repair.
	/// </summary>
	private void CheckConnectState()
	{
		if (PhotonNetwork.room != null)
		{
			if (debugMode)
			{
				Debug.LogError("CheckConnectState: photon room is not null, player count = " + PhotonNetwork.room.playerCount);
			}
		}
		else
		{
			CheckIfPhotonConnected();
		}
	}
}
