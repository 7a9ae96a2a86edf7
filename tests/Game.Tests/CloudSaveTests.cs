using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CloudSaveTests : IDisposable
{
	static readonly string OtherPhone = TestSetup.DataDir + "-phone2";

	public void Dispose()
	{
		OnPhone(TestSetup.DataDir);
		CollectionTests.Clean();
		if (Directory.Exists(OtherPhone)) Directory.Delete(OtherPhone, true);
	}

	// Moves the game to another data folder (another phone signed in to the same Play Games account), as its first start there.
	static void OnPhone(string folder)
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", folder);
		typeof(KeychainPrefs).GetField("_cache", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		((Dictionary<string, RawDeck>)typeof(DeckEditor).GetField("_persistantDeckCache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		DeckEditor.userDeckEncrypted = DeckEditor.userCollectionEncrypted = false;
		TestSetup.FreshEngine();
	}

	// The first phone: a player with an edited deck and some gems goes to the background, which saves to the cloud.
	static void PlayOnFirstPhone()
	{
		CollectionTests.NewUser(3);
		DeckEditor.LoadDeck(GameConstants.MainUserDeckName);
		DeckEditor.AddCardToDeck("Catapult");
		DeckEditor.SaveDeckChanges();
		KeychainPrefs.SetInt("cloudGems", 77);
		EngineHost.Pause(true);
		EngineHost.Frames(3);
		string saves = Path.Combine(TestSetup.DataDir, "SavedGames");
		Directory.CreateDirectory(Path.Combine(OtherPhone, "SavedGames"));
		foreach (string f in Directory.GetFiles(saves)) File.Copy(f, Path.Combine(OtherPhone, "SavedGames", Path.GetFileName(f)), true);
	}

	static int Catapults()
	{
		return CollectionTests.Count(GameConstants.MainUserDeckName, "Catapult");
	}

	// What the cloud holds, read as GameServicesManager reads it: the gems in its KeychainPrefs and the Catapults in its deck.
	static int[] Cloud(string folder)
	{
		Type save = typeof(GameServicesManager).GetNestedType("GameSaveObject", BindingFlags.NonPublic);
		object gso = save.GetMethod("fromBytes").Invoke(null, new object[] { File.ReadAllBytes(Path.Combine(folder, "SavedGames", "CastleWarsGameSave.bin")) });
		Dictionary<string, object> prefs = (Dictionary<string, object>)typeof(KeychainPrefs).GetMethod("deserialize", BindingFlags.NonPublic | BindingFlags.Static, new[] { typeof(byte[]) })
			.Invoke(null, new[] { save.GetField("rawKeychain").GetValue(gso) });
		RawDeck deck = (RawDeck)save.GetField("mainDeck").GetValue(gso);
		return new[] { prefs.ContainsKey("cloudGems") ? Convert.ToInt32(prefs["cloudGems"]) : 0, deck.cardsInDeck.Where(c => c.cardName == "Catapult").Sum(c => c.countInDeck) };
	}

	static void Answer(string button)
	{
		GameObject.Find("CloudSaveDialog").SendMessage(button);
		EngineHost.Frames(2);
	}

	[Fact]
	public void PrefsAndDecksReachAnotherPhoneThatChoosesTheServer()
	{
		PlayOnFirstPhone();
		OnPhone(OtherPhone);
		EngineHost.LoadScene("LoadGame");
		EngineHost.Frames(60);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(MenuManager)));
		Assert.Equal(new[] { 77, 1 }, Cloud(OtherPhone));
		Answer("OnYesClicked");
		EngineHost.Frames(150);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(MenuManager)));
		Assert.Equal(77, KeychainPrefs.GetInt("cloudGems"));
		Assert.Equal(1, Catapults());
	}

	[Fact]
	public void TheLongerPlayTimeWinsUnlessThePlayerKeepsTheLocalDataTwice()
	{
		PlayOnFirstPhone();
		// A phone that has played less is asked; "Use Local", and again on the warning, keeps its own data and sends them to the cloud.
		OnPhone(OtherPhone);
		KeychainPrefs.SetInt("cloudGems", 5);
		KeychainPrefs.Save();
		EngineHost.LoadScene("LoadGame");
		EngineHost.Frames(60);
		Answer("OnCancelClicked");
		Assert.Equal("Warning", GameObject.Find("CloudSaveDialog").GetComponent<NewGenericDialog>().titleLabel.text);
		Answer("OnCancelClicked");
		EngineHost.Frames(150);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(MenuManager)));
		Assert.Equal(5, KeychainPrefs.GetInt("cloudGems"));
		Assert.Equal(0, Catapults());
		Assert.Equal(new[] { 5, 0 }, Cloud(OtherPhone));
		// The first phone has played longer than that save: no question, its own data stay.
		File.Copy(Path.Combine(OtherPhone, "SavedGames", "CastleWarsGameSave.bin"), Path.Combine(TestSetup.DataDir, "SavedGames", "CastleWarsGameSave.bin"), true);
		File.Copy(Path.Combine(OtherPhone, "SavedGames", "CastleWarsGameSave.meta"), Path.Combine(TestSetup.DataDir, "SavedGames", "CastleWarsGameSave.meta"), true);
		OnPhone(TestSetup.DataDir);
		EngineHost.LoadScene("LoadGame");
		EngineHost.Frames(150);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(MenuManager)));
		Assert.Equal(77, KeychainPrefs.GetInt("cloudGems"));
		Assert.Equal(1, Catapults());
	}

	[Fact]
	public void APauseWhileTheQuestionIsUpStillRestoresAndGoesOnToTheGame()
	{
		PlayOnFirstPhone();
		OnPhone(OtherPhone);
		EngineHost.LoadScene("LoadGame");
		EngineHost.Frames(60);
		TestSetup.NoExceptions();
		// The phone goes to the background and back: LoadGame is built again, the question stays.
		EngineHost.Pause(true);
		EngineHost.Frame();
		EngineHost.Pause(false);
		EngineHost.Frame();
		Answer("OnYesClicked");
		EngineHost.Frames(150);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(MenuManager)));
		Assert.Equal(77, KeychainPrefs.GetInt("cloudGems"));
		TestSetup.NoExceptions();
	}

	[Fact]
	public void AnUnreadableServerSaveAsksAgainAndTheLocalDataGoOn()
	{
		PlayOnFirstPhone();
		OnPhone(OtherPhone);
		KeychainPrefs.SetInt("cloudGems", 5);
		KeychainPrefs.Save();
		File.WriteAllBytes(Path.Combine(OtherPhone, "SavedGames", "CastleWarsGameSave.bin"), new byte[] { 1, 2, 3, 4 });
		EngineHost.LoadScene("LoadGame");
		EngineHost.Frames(60);
		Answer("OnYesClicked");
		// The server's copy can't be read: the question comes again, and "Use Local" twice goes on to the game.
		Assert.Equal("Failed to update", GameObject.Find("CloudSaveDialog").GetComponent<NewGenericDialog>().bodyLabel.text);
		Answer("OnCancelClicked");
		Answer("OnCancelClicked");
		EngineHost.Frames(150);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(MenuManager)));
		Assert.Equal(5, KeychainPrefs.GetInt("cloudGems"));
		TestSetup.NoExceptions();
	}
}
