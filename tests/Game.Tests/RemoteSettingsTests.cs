using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using StubServers;
using UnityEngine;
using Xunit;

// A content stand-in of the tests' own that serves the files a test puts in its folder.
static class ContentStandIn
{
	static GameServer server;
	static readonly string root = Path.Combine(TestSetup.DataDir, "content-stand-in");
	public static readonly string Folder = Path.Combine(root, "cardgame", "google", "1.0", "default");

	public static void Serve(string file, string text)
	{
		Directory.CreateDirectory(Folder);
		if (server == null)
		{
			server = GameServer.Start(0, root, null);
		}
		Environment.SetEnvironmentVariable("GAME_CONTENT_URL", server.BaseUrl + "/");
		File.WriteAllText(Path.Combine(Folder, file), text);
	}

	public static void Clear()
	{
		Directory.CreateDirectory(Folder);
		foreach (string f in Directory.GetFiles(Folder)) File.Delete(f);
	}

	// Runs frames until the condition holds (downloads finish in real time).
	public static bool FramesUntil(Func<bool> done)
	{
		for (int i = 0; i < 1500 && !done(); i++)
		{
			EngineHost.Frame();
			Thread.Sleep(2);
		}
		return done();
	}
}

public class RemoteSettingsTests
{
	const string Settings = "{\"StartRewards\": {\"Enabled\": true, \"Amount\": 5, \"CampaignKey\": \"spring\"}, \"FileVersions\": {\"FetchPrices\": 2}, " +
		"\"ServerMessage\": \"Downloaded\", \"L\": [1, 2.5], \"Mixed\": [1, \"x\"], \"D\": {\"a\": 1, \"b\": 2}}";

	static void Boot()
	{
		TestSetup.FreshEngine();
		PlayerPrefs.DeleteKey("FetchSettingsLastDownload");
		EngineHost.LoadScene("LoadGame");
		Assert.True(ContentStandIn.FramesUntil(() => FetchSettings.GetInstance != null));
	}

	[Fact]
	public void NewerSettingsAreDownloadedCachedAndPayTheLaunchRewardOnce()
	{
		// A fresh install: nothing that an earlier start downloaded.
		AdsTests.Clean();
		ContentStandIn.Serve("settings.txt", Settings);
		ContentStandIn.Serve("prices.txt", "{\"SoftProducts\": {\"Gift\": {\"name\": \"Gift\", \"regPrice\": 3}}}");
		try
		{
			KeychainPrefs.DeleteKey("LaunchRewards_spring");
			Boot();
			FetchSettings settings = FetchSettings.GetInstance;
			// Before the download: the bundled files.
			Assert.Equal(25, settings.GetSetting(0, "bigWinBlackOut"));
			Assert.True(FetchPrices.GetProdNameToPrice.ContainsKey("Coins1000"));
			Assert.Contains("ADMIN", FetchExcludedWords.GetInstance.excludedWordList);
			int bucks = InventoryManager.instance.GetItemCount(InventoryManager.ComsumableType.Bucks);
			EngineHost.Frames(150);
			Assert.NotNull(FetchPrizes.GetInstance.GetContents());
			Assert.True(ContentStandIn.FramesUntil(() => settings.GetSetting("", "ServerMessage") == "Downloaded"));
			Assert.True(ContentStandIn.FramesUntil(() => FetchPrices.GetProdNameToPrice.ContainsKey("Gift")));
			// The version that the settings name is the one cached (a download done before the settings came is redone).
			Assert.True(ContentStandIn.FramesUntil(() => PlayerPrefs.GetInt("FileVersionsFetchPrices") == 2));
			// SettingsChangedEvent reached LaunchRewards: paid once for this campaign, not again.
			Assert.Equal(bucks + 5, InventoryManager.instance.GetItemCount(InventoryManager.ComsumableType.Bucks));
			FetchSettings.SettingsChangedEvent();
			Assert.Equal(bucks + 5, InventoryManager.instance.GetItemCount(InventoryManager.ComsumableType.Bucks));

			// Key paths, defaults and numbers.
			Assert.Equal(0, settings.GetSetting(0, "StartRewards", "Missing"));
			Assert.Equal(0, settings.GetSetting(0, "ServerMessage", "Deeper"));
			Assert.Equal(5f, settings.GetSetting(0f, "StartRewards", "Amount"));
			Assert.Equal(new List<float> { 1f, 2.5f }, settings.GetListSetting<float>(null, "L"));
			Assert.Null(settings.GetListSetting<int>(null, "Mixed"));
			Assert.Equal(2, settings.GetDictionarySetting<int>(null, "D")["b"]);
			Assert.Null(settings.GetDictionarySetting<string>(null, "D"));

			// The signed cache serves the next start even when the download fails ...
			EngineHost.Quit();
			ContentStandIn.Clear();
			Boot();
			Assert.Equal("Downloaded", FetchSettings.GetInstance.GetSetting("", "ServerMessage"));
			// ... but not once it has been altered.
			EngineHost.Quit();
			string cache = Path.Combine(Application.persistentDataPath, "settings.txt");
			File.WriteAllText(cache, File.ReadAllText(cache).Replace("Downloaded", "Altered"));
			Boot();
			Assert.Equal("Unable to connect to server, please check your connection and try again.", FetchSettings.GetInstance.GetSetting("", "ServerMessage"));
		}
		finally
		{
			KeychainPrefsTests.ForgetCloudSave();
			ContentStandIn.Clear();
			foreach (string f in new[] { "settings.txt", "prices.txt" }) File.Delete(Path.Combine(Application.persistentDataPath, f));
		}
	}

	[Fact]
	public void RunnerTablesComeFromTheBundledFiles()
	{
		TestSetup.FreshEngine();
		GameObject go = new GameObject("runner");
		go.AddComponent<FetchSettings>();
		FetchTiles tiles = go.AddComponent<FetchTiles>();
		FetchTileWeights weights = go.AddComponent<FetchTileWeights>();
		EngineHost.Frame();
		Assert.True(tiles.tilesJson.ContainsKey("Forced"));
		Assert.Equal("1", weights.weightHeader["Version"]);
		Assert.Equal(30, weights.weights0[Tile.TileType.Straight]);
	}
}
