using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void LoadGameBootsIntoGameNewAndHidesTheLoadingScreen()
	{
		TestSetup.FreshEngine();
		EngineHost.LoadScene("LoadGame");
		Assert.NotNull(InitialLoadScene.instance);
		Assert.True(InitialLoadScene.instance.gameObject.activeSelf);
		EngineHost.Frames(120);
		Assert.Equal("LoadingScreenCamera", InitialLoadScene.instance.gameObject.name);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(MenuManager)));
		Assert.False(InitialLoadScene.instance.gameObject.activeSelf);
	}

	[Fact]
	public void PauseReloadsLoadGameOnlyBeforeGameNewAndSavesKeychainPrefs()
	{
		TestSetup.FreshEngine();
		EngineHost.LoadScene("LoadGame");
		EngineHost.Frame();
		KeychainPrefsAutoSave saver = KeychainPrefsAutoSave.Instance;
		KeychainPrefs.SetInt("savedOnPause", 42);
		// No FetchPrices yet: StartInInitScene goes back to LoadGame, whose second set of managers goes.
		EngineHost.Pause(true);
		EngineHost.Frames(2);
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(InitialLoadScene)).Length);
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(ManagersPersist)));
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(TileManagerPersist)));
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(GameServicesManager)));
		Assert.Same(saver, KeychainPrefsAutoSave.Instance);
		EngineHost.Frames(150);
		// With FetchPrices there, a pause and resume keeps the scene.
		NewMainMenu menu = NewMainMenu.instance;
		Assert.NotNull(FetchPrices.GetInstance);
		EngineHost.Pause(true);
		EngineHost.Pause(false);
		EngineHost.Frames(2);
		Assert.True(menu);
		// The pause saved the value that was only set.
		KeychainPrefsTests.Restart();
		Assert.Equal(42, KeychainPrefs.GetInt("savedOnPause"));
		KeychainPrefsTests.ForgetCloudSave();
	}
}

public class KeychainPrefsTests
{
	// A cloud save left behind would hold up the next start that has lost its local data (at the
	// question whether to use it), so tests that run long enough to save remove it.
	public static void ForgetCloudSave()
	{
		string saves = Path.Combine(Application.persistentDataPath, "SavedGames");
		if (Directory.Exists(saves)) Directory.Delete(saves, true);
	}

	public static void Restart()
	{
		typeof(KeychainPrefs).GetField("_cache", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		TestSetup.FreshEngine();
	}

	[Fact]
	public void ValuesSurviveARestartThroughTheSerializedPayload()
	{
		TestSetup.FreshEngine();
		KeychainPrefs.DeleteAll();
		KeychainPrefs.SetInt("coins", 1234);
		KeychainPrefs.SetString("name", "Ada");
		KeychainPrefs.SetFloat("volume", 0.5f);
		KeychainPrefs.Save();
		// The individual keys go; only the base64 BSON payload under "DATA" brings them back.
		PlayerPrefs.DeleteKey("coins");
		PlayerPrefs.DeleteKey("name");
		PlayerPrefs.Save();
		Restart();
		Assert.True(PlayerPrefs.HasKey("DATA"));
		Assert.Equal(1234, KeychainPrefs.GetInt("coins"));
		Assert.Equal("Ada", KeychainPrefs.GetString("name"));
		Assert.True(KeychainPrefs.HasKey("volume"));
		Assert.Equal(7, KeychainPrefs.GetInt("missing", 7));
	}

	[Fact]
	public void StoresWriteAndReadTheirFiles()
	{
		RawDeck deck = (RawDeck)SerializationUtil.BinaryDeserializeTextFile("Decks/default");
		Assert.NotEmpty(deck.cardsInDeck);
		Assert.Null(SerializationUtil.BinaryDeserializeTextFile("Decks/none"));
		string path = Path.Combine(Application.persistentDataPath, "storeTest");
		foreach (bool crypt in new[] { false, true })
		{
			StorageConstants.SerializeAndStoreObject(deck, path, crypt);
			Assert.Equal(crypt, !File.ReadAllText(path).StartsWith("<?xml"));
			RawDeck back = StorageConstants.DeserializeObjectFromPersistentStore<RawDeck>(path, crypt);
			Assert.Equal(deck.deckName, back.deckName);
			Assert.Equal(deck.cardsInDeck.Count, back.cardsInDeck.Count);
		}
		File.WriteAllText(path, string.Empty);
		Assert.Null(StorageConstants.DeserializeObjectFromPersistentStore<RawDeck>(path, true));
		SerializationUtil.BinarySerialize(deck, path);
		Assert.Equal(deck.cardsInDeck.Count, ((RawDeck)SerializationUtil.BinaryDeserialize(path)).cardsInDeck.Count);

		// PrefsSerializer keeps typed values in its own binary file.
		PrefsSerializer.DeleteAll();
		PrefsSerializer.SetString("name", "Ada");
		PrefsSerializer.SetInt("level", 3);
		PrefsSerializer.SetFloat("volume", 0.25f);
		PrefsSerializer.Save();
		typeof(PrefsSerializer).GetField("prefsDic", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Assert.Equal("Ada", PrefsSerializer.GetString("name"));
		Assert.Equal(3, PrefsSerializer.GetInt("level"));
		Assert.Equal(0.25f, PrefsSerializer.GetFloat("volume"));
		Assert.Equal(9, PrefsSerializer.GetInt("missing", 9));
		PrefsSerializer.DeleteKey("level");
		Assert.False(PrefsSerializer.HasKey("level"));
	}
}
