// Starts the stand-in servers on this machine and points the game's settings at them,
// unless a setting is already given.
using System;
using System.IO;
using StubServers;
using UnityEngine;

public static class Servers
{
	static GameServer game;

	static void Default(string name, string value)
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)))
		{
			Environment.SetEnvironmentVariable(name, value);
		}
	}

	public static void Start()
	{
		string content = Path.Combine(AppContext.BaseDirectory, "content");
		Directory.CreateDirectory(Application.persistentDataPath);
		game = GameServer.Start(0, content, Path.Combine(Application.persistentDataPath, "gameserver.json"));
		Default("GAME_SERVICE_HOST", game.HostAndPort);
		Default("GAME_CONTENT_URL", game.BaseUrl + "/");
		Default("GAME_NTP_SERVER", "127.0.0.1:" + NTP.NtpServer.Start(0));
	}

	public static void Stop()
	{
		if (game != null) game.Stop();
		NTP.NtpServer.Stop();
	}
}
