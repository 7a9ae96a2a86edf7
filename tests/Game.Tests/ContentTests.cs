/*
 * Serves a copy of the shipped content (the index and two product prefabs) from a local
 * GameServer, points ContentDownloader at it through GAME_CONTENT_URL, and runs four checks in
 * turn on one downloader: the first download, an unchanged server, an edited index with one file's
 * bytes rewritten, and a missing index. Run turns the downloader's events into a string result.
 * The variable is restored and the server stopped in finally, even when an assert fails.
 */
using System;
using System.IO;
using System.Linq;
using StubServers;
using UnityEngine;
using Xunit;

public class ContentTests
{
	/// <summary>
	/// Each call adds three more handlers; whichever event fires sets this call's result to "new",
	/// "none" or "failed". The loop then pumps up to 500 frames until one fires, and null means
	/// none did.
	/// </summary>
	static string Run(ContentDownloader downloader, Action check)
	{
		string result = null;
		downloader.NewContent += () => result = "new";
		downloader.NoNewContent += () => result = "none";
		downloader.Failed += e => result = "failed";
		check();
		for (int i = 0; i < 500 && result == null; i++)
		{
			EngineHost.Frame();
			// The sleep gives the server's replies time to arrive between frames.
			System.Threading.Thread.Sleep(5);
		}
		return result;
	}

	[Fact]
	public void DownloadsWhatChangedChecksEachSha1AndRewritesTheIndex()
	{
		string served = Path.Combine(TestSetup.DataDir, "content-served");
		string dir = Path.Combine(served, "cardgame", "Android", "1.0");
		Directory.CreateDirectory(Path.Combine(dir, "Products"));
		string shipped = Path.Combine(AppContext.BaseDirectory, "content", "cardgame", "Android", "1.0");
		foreach (string f in new[] { "index.txt", "Products/Coins5000.prefab", "Products/Spins20.prefab" }) File.Copy(Path.Combine(shipped, f), Path.Combine(dir, f), true);
		GameServer server = GameServer.Start(0, served, Path.Combine(TestSetup.DataDir, "content-state.json"));
		// Kept so that finally can put back whatever other tests had set.
		string old = Environment.GetEnvironmentVariable("GAME_CONTENT_URL");
		Environment.SetEnvironmentVariable("GAME_CONTENT_URL", server.BaseUrl + "/");
		try
		{
			TestSetup.FreshEngine();
			ContentDownloader downloader = new ContentDownloader(new GameObject("Content"), "cardgame");
			downloader.Reset();
			float progress = -1f;
			downloader.Downloading += p => progress = p;
			Assert.Equal("new", Run(downloader, downloader.CheckForNewContent));
			// The last progress report after a full download is 1.
			Assert.Equal(1f, progress);
			string local = ContentDownloader.GetContentPath();
			Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "Products/Spins20.prefab")), File.ReadAllBytes(Path.Combine(local, "Products/Spins20.prefab")));
			string index = Path.Combine(Application.persistentDataPath, "index.txt");
			// Both sides are sorted, so only the set of lines counts, not their order.
			Assert.Equal(File.ReadAllLines(Path.Combine(dir, "index.txt")).OrderBy(l => l), File.ReadAllLines(index).OrderBy(l => l));
			// Nothing changed on the server.
			Assert.Equal("none", Run(downloader, downloader.CheckForNewContent));
			// A new version whose bytes don't match its SHA1 is not taken; a deleted file goes.
			string coins = File.ReadAllText(Path.Combine(local, "Products/Coins5000.prefab"));
			File.WriteAllText(Path.Combine(dir, "Products/Coins5000.prefab"), "changed");
			string[] lines = File.ReadAllLines(Path.Combine(dir, "index.txt"));
			File.WriteAllLines(Path.Combine(dir, "index.txt"), lines.Select(l => l.StartsWith("Products/Spins20") ? "Products/Spins20.prefab - 2" : l.Replace(" 1", " 2")));
			Assert.Equal("new", Run(downloader, downloader.CheckForNewContent));
			// The local file still holds the text it had before the server's copy was changed.
			Assert.Equal(coins, File.ReadAllText(Path.Combine(local, "Products/Coins5000.prefab")));
			Assert.False(File.Exists(Path.Combine(local, "Products/Spins20.prefab")));
			// The local index keeps the earlier Coins5000 line because that version was not taken.
			Assert.Contains(lines.First(l => l.StartsWith("Products/Coins5000")), File.ReadAllLines(index));
			// No index on the server: the check fails.
			File.Delete(Path.Combine(dir, "index.txt"));
			Assert.Equal("failed", Run(downloader, downloader.CheckForNewContent));
			downloader.Dispose();
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_CONTENT_URL", old);
			server.Stop();
		}
	}
}
