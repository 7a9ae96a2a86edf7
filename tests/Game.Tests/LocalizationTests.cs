/*
 * Tests the translation layer: bundled tables with English fallback, a downloaded table overriding
 * bundled keys, the phone's language choosing a panel's text, MutableTable's JSON round trip and
 * import, and the start-up download that unpacks a tar of tables. LabelProbe stands in for an
 * on-screen label by recording the string Localizer applies, so a test can read what the label
 * would show. Tests that write into the downloaded-tables folder delete their files and call
 * Reload in finally, so later tests see the bundled tables again.
 */
using System;
using System.IO;
using LocalizationBrinerex;
using UnityEngine;
using Xunit;

// A label that shows what Localizer hands it.
public class LabelProbe : Localizer
{
	/// <summary>
	/// The last string ApplyString received; null until Localizer applies one.
	/// </summary>
	public string shown;

	protected override void ApplyString(string str)
	{
		shown = str;
	}
}

public class LocalizationTests
{
	[Fact]
	public void BundledTablesAnswerAndFallBackToEnglish()
	{
		Directory.CreateDirectory(Translator.DownloadedPath());
		// Emptying the download folder and reloading leaves only the bundled tables to answer.
		foreach (string f in Directory.GetFiles(Translator.DownloadedPath())) File.Delete(f);
		Translator.Instance.Reload();
		string s;
		Assert.True(Translator.Instance.TryGetString("Play", "French", out s));
		Assert.Equal("Jouer", s);
		// French lacks "Forge" and there is no Klingon table: both come from English.
		Assert.False(Translator.Instance.TryGetString("Forge", "French", out s));
		Assert.True(Translator.Instance.TryGetString("Forge", out s));
		Assert.Equal("Forge", s);
		Assert.False(Translator.Instance.TryGetString("NoSuchKey", out s));
		// GetString throws where TryGetString returns false for the same missing key.
		Assert.Throws<System.Exception>(() => Translator.Instance.GetString("NoSuchKey"));
	}

	[Fact]
	public void DownloadedTableTakesTheBundledOnesPlaceKeyByKey()
	{
		Directory.CreateDirectory(Translator.DownloadedPath());
		// Plain concatenation puts the file inside the folder only if DownloadedPath ends with a
		// separator.
		File.WriteAllText(Translator.DownloadedPath() + "English.txt", "{\"Store\": {\"text\": \"Shop\"}, \"New\": {\"text\": \"Fresh\"}}");
		try
		{
			Translator.Instance.Reload();
			string s;
			Assert.True(Translator.Instance.TryGetString("Store", "English", out s));
			Assert.Equal("Shop", s);
			Assert.True(Translator.Instance.TryGetString("New", "English", out s));
			// "Deck" is not in the downloaded table, so it still comes from the bundled English.
			Assert.True(Translator.Instance.TryGetString("Deck", "English", out s));
			Assert.Equal("Deck", s);
		}
		finally
		{
			// Removing the file and reloading restores the bundled English for later tests.
			File.Delete(Translator.DownloadedPath() + "English.txt");
			Translator.Instance.Reload();
		}
	}

	[Fact]
	public void ThePhonesLanguageChoosesTheTextOfTheScreenItOpens()
	{
		// Kept so finally can restore it; restoring null removes the variable again.
		string language = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
		Environment.SetEnvironmentVariable("GAME_LANGUAGE", "fr");
		try
		{
			CollectionTests.NewUser(2);
			// The store's title, as the scene holds it under the panel.
			LabelProbe title = new GameObject("title").AddComponent<LabelProbe>();
			title.Key = "Store";
			// Parented under the store panel, the probe belongs to the screen that opens.
			title.transform.parent = NewStoreScreenPanel.Instance.transform;
			TestSetup.Tap("NewMainMenu", "StoreButtonPressed");
			EngineHost.Frames(90);
			Assert.Equal("Boutique", title.shown);
			TestSetup.NoExceptions();
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_LANGUAGE", language);
			CollectionTests.Clean();
		}
	}

	[Fact]
	public void MutableTableRoundTripsAndImportsAnotherTablesKeys()
	{
		// "skip" is a plain string, not an object with text or sound; the round trip drops it.
		var a = new MutableTable("{\"a\": {\"text\": \"A\", \"sound\": \"s\"}, \"b\": {\"text\": \"B\"}, \"skip\": \"plain\"}");
		// Null text with a sound gives a key that has a sound but no string.
		a.AddOrUpdate("n", null, "only-sound");
		var back = new MutableTable(a.ToJSON());
		Assert.Equal(new[] { "a", "b", "n" }, back.GetAllKeys());
		Assert.Equal("s", back.GetSound("a"));
		Assert.False(back.HasString("n"));
		Assert.True(back.HasSound("n"));

		back.AddOrUpdate("b", "B2", null);
		// After the import only b and c remain, yet b keeps its own B2 rather than the other
		// table's text.
		back.ImportOtherTable(new MutableTable("{\"b\": {\"text\": \"other\"}, \"c\": {\"text\": \"C\"}}"));
		Assert.Equal(new[] { "b", "c" }, back.GetAllKeys());
		Assert.Equal("B2", back.GetString("b"));
		Assert.Equal("C", back.GetString("c"));
	}

	[Fact]
	public void FetchLocalizationsUnpacksTheDownloadedTarAndLabelsFollow()
	{
		// A fresh install: no settings, versions or tables that an earlier start downloaded.
		AdsTests.Clean();
		string dir = Translator.DownloadedPath();
		Directory.CreateDirectory(dir);
		File.WriteAllText(dir + "French.txt", "{\"Play\": {\"text\": \"Vieux\"}}");
		// "=|=|=" lines separate entries, each followed by a file name; "../Outside.txt" names a
		// file outside the folder.
		ContentStandIn.Serve("Localizations.txt", "=|=|=\n=|=|=English.txt\n{\"Store\": {\"text\": \"Shop\"}}\n=|=|=../Outside.txt\n{}\n");
		try
		{
			TestSetup.FreshEngine();
			Translator.Instance.Reload();
			EngineHost.LoadScene("LoadGame");
			LabelProbe label = new GameObject("label").AddComponent<LabelProbe>();
			label.Key = "Store";
			LabelProbe missing = new GameObject("missing").AddComponent<LabelProbe>();
			missing.Key = "NoSuchKey";
			EngineHost.Frame();
			Assert.Equal("Store", label.shown);
			// One frame in, the download has not arrived: the label shows bundled English and a
			// key found nowhere shows "NULL".
			Assert.Equal("NULL", missing.shown);
			Assert.True(ContentStandIn.FramesUntil(() => label.shown == "Shop"));
			// The old set went, a name outside the folder was not written.
			Assert.False(File.Exists(dir + "French.txt"));
			Assert.False(File.Exists(Path.Combine(dir, "..", "Outside.txt")));
			string s;
			// With the downloaded French deleted, French comes from the bundled table again.
			Assert.True(Translator.Instance.TryGetString("Play", "French", out s));
			Assert.Equal("Jouer", s);

			// A tar with no files keeps what is there.
			ContentStandIn.Serve("Localizations.txt", "=|=|=\n");
			EngineHost.Quit();
			TestSetup.FreshEngine();
			// Without the last-download time the next start fetches again; the time being set
			// shows that fetch finished.
			PlayerPrefs.DeleteKey("FetchLocalizationsLastDownload");
			EngineHost.LoadScene("LoadGame");
			Assert.True(ContentStandIn.FramesUntil(() => PlayerPrefs.GetFloat("FetchLocalizationsLastDownload", 0) > 0));
			// English.txt from the first download is still there.
			Assert.True(File.Exists(dir + "English.txt"));
		}
		finally
		{
			KeychainPrefsTests.ForgetCloudSave();
			ContentStandIn.Clear();
			foreach (string f in Directory.GetFiles(dir)) File.Delete(f);
			Translator.Instance.Reload();
		}
	}
}
