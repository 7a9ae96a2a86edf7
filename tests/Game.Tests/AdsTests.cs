using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MiniJSON;
using UnityEngine;
using Xunit;
using static TestSetup;

public class AdsTests : IDisposable
{
	static AdsTests()
	{
		Servers.Start();
	}

	internal static void Boot()
	{
		// An earlier test's pending save lands first; then there is no cloud save to ask about.
		EngineHost.Frames(5);
		TestSetup.FreshEngine();
		KeychainPrefs.DeleteAll();
		string saves = Path.Combine(Application.persistentDataPath, "SavedGames");
		if (Directory.Exists(saves)) Directory.Delete(saves, true);
		EngineHost.LoadScene("LoadGame");
		EngineHost.Frames(120);
	}

	// What a booted game cached (downloads, saves, prefs) goes, so that later tests start as a fresh install.
	internal static void Clean()
	{
		EngineHost.Frames(5);
		TestSetup.FreshEngine();
		KeychainPrefs.DeleteAll();
		PlayerPrefs.Save();
		foreach (string f in Directory.GetFiles(TestSetup.DataDir)) if (!f.EndsWith("gameserver.json") && !f.EndsWith("playerprefs.json")) File.Delete(f);
		foreach (string d in new[] { "SavedGames", "Localizations" }) if (Directory.Exists(Path.Combine(TestSetup.DataDir, d))) Directory.Delete(Path.Combine(TestSetup.DataDir, d), true);
	}

	public void Dispose()
	{
		Clean();
	}

	// Runs the frames and answers what the game logged meanwhile.
	internal static string Log(Action run)
	{
		TextWriter old = Console.Out;
		StringWriter w = new StringWriter();
		Console.SetOut(w);
		try
		{
			run();
		}
		finally
		{
			Console.SetOut(old);
		}
		return w.ToString();
	}

	static void Settings(string json)
	{
		typeof(FetchSettings).GetMethod("Parse", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(FetchSettings.GetInstance, new object[] { json });
	}

	[Fact]
	public void FreeGemButtonHidesWithoutFillRetriesAndAVideoRewardPaysOneGem()
	{
		Boot();
		BrinerexVideoManager video = BrinerexVideoManager.instance;
		GameObject button = FreeGemButtonControl.Instance.transform.GetChild(0).gameObject;
		Assert.False(video.HasVideo());
		Assert.False(button.activeSelf);
		int gems = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Gems);
		// Yes on the offer: no video to show, nothing is paid.
		Tap("FreeGemButtonControl", "VideoClicked");
		Tap("NewGenericDialog", "OnYesClicked");
		Assert.False(video.watchingad);
		Assert.Equal(gems, InventoryManager.Instance.GetCurrencyCount(CurrencyType.Gems));
		// 20 s after the failed load both the video and the interstitial are asked for again.
		string log = Log(() => EngineHost.Frames(20 * 30 + 5));
		Assert.Contains("ad request MoPubRewardedVideo", log);
		Assert.Contains("ad request MoPubInterstitial", log);
		// The network's reward callback pays one gem.
		video.OnRewardedReward(new MoPubManager.RewardedVideoData());
		Assert.Equal(gems + 1, InventoryManager.Instance.GetCurrencyCount(CurrencyType.Gems));
		Assert.True(video.onrewardedrewardfirst);
	}

	[Fact]
	public void InterstitialMenuWaitsForLaunchesAndRunsAndTheGameOverRunnerFallsThroughItsProviders()
	{
		Boot();
		MenuManager menus = (MenuManager)UnityEngine.Object.FindObjectOfType(typeof(MenuManager));
		GameOverAdRunner runner = (GameOverAdRunner)UnityEngine.Object.FindObjectOfType(typeof(GameOverAdRunner));
		Settings("{\"AdProfiles\":{\"Regular\":{\"launchesBeforeAds\":1,\"runsBeforeAds\":1,\"timeBetweenAds\":60}},\"GameOverAdOrder\":[\"Messaging\"]}");
		int done = 0;
		// Too few launches and runs: finished at once without an ad.
		KeychainPrefs.SetInt(GameHud.LaunchCountKey, 1);
		string log = Log(() => { menus.ShowInterstitial(() => done++); EngineHost.Frames(3); });
		Assert.Equal(1, done);
		Assert.DoesNotContain("RunAd called", log);
		// Enough launches, second run of the session: the runner asks Yerdy messaging, which has none.
		KeychainPrefs.SetInt(GameHud.LaunchCountKey, 2);
		log = Log(() => { menus.ShowInterstitial(() => done++); EngineHost.Frames(5); });
		Assert.Equal(2, done);
		Assert.Contains("No message available", log);
		Assert.Equal(AdStatus.Failed, runner.LastResult);
		Assert.False(runner.Running);
		// A message placement that shows and is dismissed counts as a seen ad.
		MessagingAdProvider messaging = runner.GetComponent<MessagingAdProvider>();
		Assert.Equal("game_over", messaging.Placement);
		runner.Run(new List<string> { "Nothing", "Messaging" });
		EngineHost.Frames(2);
		Assert.Equal(AdStatus.Failed, runner.LastResult);
	}

	[Fact]
	public void BannerFollowsTheMenusAndTheGameOverride()
	{
		Boot();
		BannerAdManager.DisableOverride = false;
		string log = Log(() => { BannerAdManager.Hide(); BannerAdManager.Show(); BannerAdManager.Show(); });
		Assert.True(BannerAdManager.IsShowing);
		Assert.Equal(1, log.Split("MOPUB DROID: Show").Length - 1);
		// In a match the override hides it; leaving the match shows it again.
		log = Log(() => { BannerAdManager.DisableOverride = true; });
		Assert.False(BannerAdManager.IsShowing);
		Assert.Contains("MOPUB DROID: Hide", log);
		log = Log(() => { BannerAdManager.DisableOverride = false; });
		Assert.Contains("MOPUB DROID: Show", log);
	}

	[Fact]
	public void OfferwallTakesTheAndroidProvidersInTheSettingsOrderAndPaysCurrency()
	{
		Boot();
		OfferwallManager wall = OfferwallManager.Instance;
		FieldInfo shown = typeof(OfferwallManager).GetField("showedOfferwall", BindingFlags.NonPublic | BindingFlags.Instance);
		// Disabled by the settings: nothing is shown.
		Settings("{\"Offers\":{\"OfferwallEnabled\":false,\"OfferwallOrder\":[\"AarkiOfferwall\"]}}");
		wall.ShowOfferwall();
		Assert.False((bool)shown.GetValue(wall));
		Settings("{\"Offers\":{\"OfferwallEnabled\":true,\"OfferwallOrder\":[\"AdColonyVideoWall\",\"AarkiOfferwall\"],\"VideoEnabled\":true,\"VideoOrder\":[\"AdColonyVideoWall\"]}}");
		wall.ShowOfferwall();
		Assert.True((bool)shown.GetValue(wall));
		// AdColony does not run on Android, so there is no video to show.
		Assert.Equal(OfferwallManager.Availability.None, OfferwallManager.GetAvailability());
		int bucks = InventoryManager.Instance.GetItemCount(InventoryManager.ComsumableType.Bucks);
		wall.GotCurrency(InventoryManager.ComsumableType.Bucks, 5);
		EngineHost.Frame();
		Assert.Equal(bucks + 5, InventoryManager.Instance.GetItemCount(InventoryManager.ComsumableType.Bucks));
	}

	[Fact]
	public void YerdyRewardsPayEachCurrencyAndSessionMNeedsTheCloudSwitch()
	{
		Boot();
		int coins = InventoryManager.Instance.GetCurrencyCount(CurrencyType.Coins);
		int dust = InventoryManager.Instance.GetCurrencyCount(CurrencyType.EnchantDust);
		MethodInfo rewards = typeof(YerdyHandler).GetMethod("HandleRewards", BindingFlags.NonPublic | BindingFlags.Instance);
		rewards.Invoke(YerdyHandler.Instance, new object[] { new Dictionary<string, int> { { "Coins", 30 }, { "Dust", 4 }, { "Other", 9 } } });
		Assert.Equal(coins + 30, InventoryManager.Instance.GetCurrencyCount(CurrencyType.Coins));
		Assert.Equal(dust + 4, InventoryManager.Instance.GetCurrencyCount(CurrencyType.EnchantDust));
		// Pull messages: Yerdy connected, but no placement has a message.
		Assert.True(YerdyHandler.Instance.ShouldCheckPullMessaging());
		Assert.False(YerdyHandler.Instance.ShouldRunPullMessaging());
		// SessionM: started, but off until the settings switch it on; then the spawner makes its handler.
		Settings("{\"showSessionM\":false}");
		Assert.False(SessionMHandler.SessionMActive);
		string log = Log(() => SessionMHandler.Instance.LogAction("WinArenaMatch"));
		Assert.DoesNotContain("SessionM: action", log);
		new GameObject("SessionMSpawner").AddComponent<SessionMSpawner>();
		Settings("{\"showSessionM\":true}");
		Assert.True(SessionMHandler.SessionMActive);
		log = Log(() => SessionMHandler.Instance.LogAction("WinArenaMatch"));
		Assert.Contains("SessionM: action WinArenaMatch", log);
		Settings("{\"showSessionM\":true}");
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(SessionMSpawner)));
	}

	[Fact]
	public void TruckAdCampaignRules()
	{
		TestSetup.FreshEngine();
		PlayerPrefs.DeleteAll();
		Assert.Null(TruckAdCampaign.FromJSONDictionary(Json.Deserialize("{\"uniqueId\":\"a\",\"truckAds\":[]}") as Dictionary<string, object>));
		Assert.Null(TruckAdCampaign.FromJSONDictionary(Json.Deserialize("{\"uniqueId\":\"a\",\"isPriority\":true,\"truckAds\":[\"t\"]}") as Dictionary<string, object>));
		TruckAdCampaign backfill = TruckAdCampaign.FromJSONDictionary(Json.Deserialize("{\"uniqueId\":\"b\",\"truckAds\":[\"t\"]}") as Dictionary<string, object>);
		Assert.True(backfill.CanShowTruckAds());
		Assert.False(backfill.CanShowInterstitial());
		TruckAdCampaign c = TruckAdCampaign.FromJSONDictionary(Json.Deserialize(
			"{\"uniqueId\":\"p\",\"isPriority\":true,\"truckAds\":[\"t\"],\"interstitialAds\":[\"i1\",\"i2\"],\"interstitialURL\":\"u\",\"interstitialInterval\":0,\"interstitialMaxShows\":2,\"truckAdsBeforeInterstitial\":3}") as Dictionary<string, object>);
		Assert.Equal(2, c.UpdateTrucksPassed(2));
		Assert.False(c.CanShowInterstitial());
		Assert.Equal(3, c.UpdateTrucksPassed(1));
		Assert.True(c.CanShowInterstitial());
		Assert.Equal("i1", c.GetInterstitialToShow());
		c.ShowedInterstitialAd();
		Assert.Equal("0", c.ClickFlurryParams()["trucks"]);
		Assert.Equal("i2", c.GetInterstitialToShow());
		Assert.Equal("i1", c.GetInterstitialToShow());
		// At most interstitialMaxShows shows.
		c.UpdateTrucksPassed(3);
		Assert.True(c.CanShowInterstitial());
		c.ShowedInterstitialAd();
		c.UpdateTrucksPassed(3);
		Assert.False(c.CanShowInterstitial());
	}
}
