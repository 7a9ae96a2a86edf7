using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SpinnerTests
{
	static SpinnerManager Boot()
	{
		Environment.SetEnvironmentVariable("GAME_NTP_SERVER", "127.0.0.1:" + NTP.NtpServer.Start(0));
		// A fresh install: no prefs, and no cloud save that would hold the start at its question.
		AdsTests.Clean();
		EngineHost.LoadScene("LoadGame");
		// GameNew loads and the network time comes from a thread: wait for both as a player would.
		bool ok = ContentStandIn.FramesUntil(() => GameObject.Find("SpinnerMenu") != null && FetchTime.GetInstance() != null && FetchTime.GetInstance().NtpAvailable());
		Assert.True(ok);
		return SpinnerManager.GetInstance;
	}

	// What the menu's spinner button does (MenuManager.OpenSpinner pushes the handler, which activates it).
	static void Open()
	{
		GameObject.Find("SpinnerMenu").GetComponent<SpinnerHandler>().Activate();
	}

	static void OnlyAvailable(SpinnerManager spinner, params string[] tags)
	{
		foreach (SpinPrize p in spinner.spinPrizes) p.available = Array.IndexOf(tags, p.prizeTag) >= 0;
	}

	[Fact]
	public void OpeningTheSpinnerGivesAFreeSpinWhoseSpinPaysThePrize()
	{
		SpinnerManager spinner = Boot();
		Open();
		EngineHost.Frame();
		Assert.Equal(1, KeychainPrefs.GetInt("Spins"));
		Assert.True(spinner.HasFreeSpins());
		OnlyAvailable(spinner, "Coins100");
		spinner.SendMessage("StartSpin");
		EngineHost.Frames(400);
		Assert.Equal(0, KeychainPrefs.GetInt("Spins"));
		Assert.Equal(1, KeychainPrefs.GetInt("SpinPrize.Coins100"));
		Assert.Equal(100, InventoryManager.instance.GetItemCount(InventoryManager.ComsumableType.Coins));
	}

	[Fact]
	public void PrizesAreDrawnByWeightWithBigWinsBlackedOutAndFreeSpinsFollowTheirSchedule()
	{
		SpinnerManager spinner = Boot();
		MethodInfo draw = typeof(SpinnerManager).GetMethod("DeterminePrize", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(bool) }, null);
		FieldInfo won = typeof(SpinnerManager).GetField("winningPrize", BindingFlags.NonPublic | BindingFlags.Instance);
		// Early spins never land big wins (value level 2 and up), whatever their weight.
		OnlyAvailable(spinner, "Nothing", "Coins100", "Coins1000", "Bucks5");
		int coins = 0;
		for (int i = 0; i < 400; i++)
		{
			draw.Invoke(spinner, new object[] { true });
			string tag = ((SpinPrize)won.GetValue(spinner)).prizeTag;
			Assert.True(tag == "Nothing" || tag == "Coins100", tag);
			if (tag == "Coins100") coins++;
		}
		// Nothing weighs 40 and Coins100 30.
		Assert.InRange(coins, 120, 220);
		// After the black-out big wins can land.
		OnlyAvailable(spinner, "Coins1000");
		spinner.totalSpins = 25;
		draw.Invoke(spinner, new object[] { true });
		Assert.Equal("Coins1000", ((SpinPrize)won.GetValue(spinner)).prizeTag);

		// A free spin comes once freeSpinRate (24 h) has passed since the last one.
		KeychainPrefs.SetString("SpinnerManager.lastRewarded", DateTime.UtcNow.AddHours(-2).ToString("u"));
		Open();
		Assert.Equal(0, spinner.GetSpinCount());
		KeychainPrefs.SetString("SpinnerManager.lastRewarded", DateTime.UtcNow.AddHours(-25).ToString("u"));
		spinner.CalculateConsumables();
		Assert.Equal(1, spinner.GetSpinCount());
		Assert.True(SpinnerManager.HasFreeSpinsStatic());
	}

	[Fact]
	public void FreeSpinsDrawFromThePrizesTheDataHas()
	{
		SpinnerManager spinner = Boot();
		Assert.True(ContentStandIn.FramesUntil(() => !string.IsNullOrEmpty(FetchPrizes.GetInstance.GetContents())));
		// The first-play practice match (three real seconds in) is no job of this test.
		GameObject.Find("MenuManager").GetComponent<MenuManager>().StopAllCoroutines();
		// Every prize as the data has it (the loaded prizes outlive a test's engine).
		OnlyAvailable(spinner, "Nothing", "Coins100", "Coins1000", "FreeSpin", "Bucks5");
		// A free spin a day for twenty days: the data has no trial prizes, so they don't all land on Nothing.
		for (int day = 0; day < 20; day++)
		{
			KeychainPrefs.SetString("SpinnerManager.lastRewarded", DateTime.UtcNow.AddHours(-25).ToString("u"));
			Open();
			EngineHost.Frame();
			Assert.True(spinner.HasFreeSpins());
			spinner.SendMessage("StartSpin");
			EngineHost.Frames(400);
		}
		Assert.Equal(20, spinner.spinPrizes.Sum(p => KeychainPrefs.GetInt(p.PrefsKey())));
		Assert.NotEqual(20, KeychainPrefs.GetInt("SpinPrize.Nothing"));
		TestSetup.NoExceptions();
	}

	[Fact]
	public void PrizeDataDownloadedAfterTheFirstSceneIsBuiltAgainReachesTheNewSpinner()
	{
		Boot();
		// The game builds its first scene again (as after a cloud restore): a new spinner beside the prize data already read.
		EngineHost.LoadScene("LoadGame");
		SpinnerManager spinner = null;
		Assert.True(ContentStandIn.FramesUntil(() => (spinner = SpinnerManager.GetInstance) != null && GameObject.Find("SpinnerMenu") != null));
		string prizes = ((TextAsset)Resources.Load("JSON/prizes", typeof(TextAsset))).text;
		string settings = System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "content", "cardgame", "google", "1.0", "default", "settings.txt"));
		try
		{
			// The server gets a new prize table (a new version in its settings) with a free spin every 48 hours, and the player comes back an hour later.
			ContentStandIn.Serve("prizes.txt", prizes.Replace("\"freeSpinRate\": 24", "\"freeSpinRate\": 48"));
			ContentStandIn.Serve("settings.txt", settings.Replace("\"FetchPrizes\": 1", "\"FetchPrizes\": 2"));
			PlayerPrefs.SetFloat("FetchSettingsLastDownload", UtilScript.CurrentUnixTime() - 3600);
			EngineHost.Pause(true);
			EngineHost.Frame();
			EngineHost.Pause(false);
			Assert.True(ContentStandIn.FramesUntil(() => FetchPrizes.GetInstance.GetContents().Contains("\"freeSpinRate\": 48")));
			// The last free spin was 25 hours ago: none is due yet.
			KeychainPrefs.SetString("SpinnerManager.lastRewarded", DateTime.UtcNow.AddHours(-25).ToString("u"));
			Open();
			Assert.Equal(0, spinner.GetSpinCount());
			TestSetup.NoExceptions();
		}
		finally
		{
			ContentStandIn.Clear();
			foreach (string f in new[] { "settings.txt", "prizes.txt" }) System.IO.File.Delete(System.IO.Path.Combine(Application.persistentDataPath, f));
		}
	}
}
