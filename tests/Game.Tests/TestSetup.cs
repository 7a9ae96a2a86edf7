using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSetup
{
	public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	[ModuleInitializer]
	internal static void Init()
	{
		Directory.CreateDirectory(DataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
	}

	// A fresh engine with the host's scenes registered, as the program starts.
	public static void FreshEngine()
	{
		EngineHost.Reset();
		Program.RegisterScenes();
	}
}
