// Stand-in for Photon PUN's PhotonNetwork and Photon.MonoBehaviour: an in-process server on this machine whose rooms live in memory; connect, create, join and leave succeed or fail as PUN's would and send PUN's callback messages to every MonoBehaviour on the next frame.
using System.Collections.Generic;
using UnityEngine;

public class PhotonPlayer
{
	public int ID { get; private set; }
	public bool isLocal { get; private set; }

	internal PhotonPlayer(int id, bool isLocal)
	{
		ID = id;
		this.isLocal = isLocal;
	}
}

public class Room
{
	public string name { get; private set; }
	public int playerCount { get; internal set; }
	internal int maxPlayers;
	internal bool open;

	internal Room(string name, bool open, int maxPlayers)
	{
		this.name = name;
		this.open = open;
		this.maxPlayers = maxPlayers;
	}
}

public static class PhotonNetwork
{
	static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
	/// <summary>
	/// The ID stays 1 throughout; in PUN the server assigns the player's actor number when it joins
	/// a room.
	/// </summary>
	static readonly PhotonPlayer localPlayer = new PhotonPlayer(1, true);

	public static bool autoJoinLobby = true;

	public static bool connected { get; private set; }

	public static Room room { get; private set; }

	public static PhotonPlayer player
	{
		get { return localPlayer; }
	}

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (connected)
		{
			Debug.LogWarning("PhotonNetwork: ConnectUsingSettings() while already connected");
			return false;
		}
		SdkDispatch.Later(() =>
		{
			connected = true;
			Debug.Log("Photon: connected to the local server, game version " + gameVersion);
			SendMonoMessage("OnConnectedToPhoton");
			SendMonoMessage(autoJoinLobby ? "OnJoinedLobby" : "OnConnectedToMaster");
		});
		return true;
	}

	/// <summary>
	/// isVisible is ignored because this server keeps no room list; in PUN it decides whether the
	/// room is listed in the lobby.
	/// </summary>
	public static bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers)
	{
		if (!Ready("CreateRoom"))
		{
			return false;
		}
		SdkDispatch.Later(() =>
		{
			if (room != null || rooms.ContainsKey(roomName))
			{
				SendMonoMessage("OnPhotonCreateRoomFailed");
				return;
			}
			Room created = new Room(roomName, isOpen, maxPlayers);
			rooms[roomName] = created;
			Enter(created);
			SendMonoMessage("OnCreatedRoom");
			SendMonoMessage("OnJoinedRoom");
		});
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		if (!Ready("JoinRoom"))
		{
			return false;
		}
		SdkDispatch.Later(() =>
		{
			Room found;
			if (room != null || !rooms.TryGetValue(roomName, out found) || !found.open || (found.maxPlayers > 0 && found.playerCount >= found.maxPlayers))
			{
				SendMonoMessage("OnPhotonJoinRoomFailed");
				return;
			}
			Enter(found);
			SendMonoMessage("OnJoinedRoom");
		});
		return true;
	}

	public static bool LeaveRoom()
	{
		if (room == null)
		{
			Debug.LogWarning("PhotonNetwork: LeaveRoom() while not in a room");
			return false;
		}
		room.playerCount--;
		if (room.playerCount <= 0)
		{
			rooms.Remove(room.name);
		}
		room = null;
		SdkDispatch.Later(() => SendMonoMessage("OnLeftRoom"));
		return true;
	}

	static bool Ready(string operation)
	{
		if (!connected)
		{
			Debug.LogError("PhotonNetwork: " + operation + "() failed, not connected");
			return false;
		}
		if (room != null)
		{
			Debug.LogError("PhotonNetwork: " + operation + "() failed, already in room " + room.name);
			return false;
		}
		return true;
	}

	static void Enter(Room target)
	{
		target.playerCount++;
		room = target;
		Debug.Log("Photon: joined room " + target.name + " (" + target.playerCount + " player(s))");
	}

	static void SendMonoMessage(string methodName)
	{
		HashSet<GameObject> targets = new HashSet<GameObject>();
		foreach (Object found in Object.FindObjectsOfType(typeof(MonoBehaviour)))
		{
			MonoBehaviour behaviour = (MonoBehaviour)found;
			if (behaviour != null && targets.Add(behaviour.gameObject))
			{
				behaviour.gameObject.SendMessage(methodName, null, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}

namespace Photon
{
	// A networked script sits beside its PhotonView, as in the scenes PUN builds.
	[UnityEngine.RequireComponent(typeof(PhotonView))]
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
	}
}
