using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSetup
{
	public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
	// The game-server stand-in that every test's BS services call (BSBaseService reads its address once).
	public static StubServers.GameServer Server;

	[ModuleInitializer]
	internal static void Init()
	{
		Directory.CreateDirectory(DataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		Server = StubServers.GameServer.Start(0);
		Environment.SetEnvironmentVariable("GAME_SERVICE_HOST", Server.HostAndPort);
	}

	// A fresh engine with the host's scenes registered, as the program starts.
	public static void FreshEngine()
	{
		EngineHost.Reset();
		Program.RegisterScenes();
	}

	// A tap on a button: its message to the object that the path or type names, then a frame.
	internal static void Tap(string target, string message, object arg = null)
	{
		GameObject.Find(target).SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		EngineHost.Frame();
	}
}
