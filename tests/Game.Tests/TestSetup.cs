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
		Console.SetOut(Log = new LogWriter(Console.Out));
	}

	// The game's log (standard output), passed on, with the exceptions that it logs kept for the test.
	internal static LogWriter Log;

	internal sealed class LogWriter : StringWriter
	{
		readonly TextWriter output;
		public readonly System.Collections.Generic.List<string> Exceptions = new System.Collections.Generic.List<string>();

		public LogWriter(TextWriter output) { this.output = output; }

		public override void WriteLine(string value)
		{
			if (value != null && value.StartsWith("Exception: ")) lock (Exceptions) Exceptions.Add(value);
			output.WriteLine(value);
		}

		public override void Write(char value) { output.Write(value); }
		public override void Write(string value) { output.Write(value); }
	}

	// Fails with the first exception logged since the last call or the last fresh engine.
	internal static void NoExceptions()
	{
		string[] seen;
		lock (Log.Exceptions) { seen = Log.Exceptions.ToArray(); Log.Exceptions.Clear(); }
		Assert.True(seen.Length == 0, seen.Length == 0 ? null : seen[0]);
	}

	// A fresh engine with the host's scenes registered, as the program starts.
	public static void FreshEngine()
	{
		// What the last test logged was its own.
		lock (Log.Exceptions) Log.Exceptions.Clear();
		EngineHost.Reset();
		// A new process: the game lists of earlier phones no longer listen.
		BSGamesManager.OnGetGamesSuccess = delegate { };
		Program.RegisterScenes();
	}

	// A tap on a button: its message to the object that the path or type names (if a finger can reach it), then a frame.
	internal static void Tap(string target, string message, object arg = null)
	{
		GameObject go = GameObject.Find(target);
		if (Program.Reachable(go)) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		EngineHost.Frame();
	}
}
