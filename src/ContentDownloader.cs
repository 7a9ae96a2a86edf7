/*
 * Keeps downloadable content under persistentDataPath/Content in sync with a remote index.
 * CheckForNewContent fetches the remote index into a temp folder. OnIndexDownloaded compares it
 * with the local index and deletes files marked as removed. FetchItems then downloads each newer
 * file, checks its SHA-1, and moves it into place. Finally the local index is rewritten and one of
 * the NewContent, NoNewContent or Failed events is raised. One DownloadService component, added in
 * the constructor, carries every transfer, so its Failed/Downloaded handlers are swapped between
 * the index phase and the item phase. Dispose destroys that component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayerPrefs = KeychainPrefs;
using System.Security.Cryptography;
using System.IO;

public class ContentDownloader : IDisposable
{
	/// <summary>
	/// One index line: a relative file name, a lowercase hex SHA-1 of its contents, or "-" when the
	/// file was removed, and an integer version.
	/// </summary>
	class ContentItem
	{
		public string fileName;
		public string hash;
		public int version;
	}

	const string baseURL = "https://s3.amazonaws.com/";

	const string contentDirName = "Content";
	/// <summary>
	/// Staging folder under persistentDataPath; files land here first and are moved into Content
	/// only after their hash matches.
	/// </summary>
	const string tempDirName = "ContentTmp";

	const string indexFileName = "index.txt";

	private String bucket;

	private DownloadService downloadService = null;
	
	/// <summary>
	/// The local index, keyed by file name; it is updated per verified download and then written
	/// back by writeIndex.
	/// </summary>
	private Dictionary<string, ContentItem> currentItems = null;

	/// <summary>
	/// Entry currently being fetched; the item callbacks read it to know the expected hash and the
	/// target name.
	/// </summary>
	private ContentItem currentFetch = null;
	
	public delegate void DownloadingHandler(float progress);
	public event DownloadingHandler Downloading;
	
	public delegate void NewContentHandler();
	public event NewContentHandler NewContent;
	
	public delegate void NoNewContentHandler();
	public event NoNewContentHandler NoNewContent;
	
	public delegate void FailedHandler(string error);
	public event FailedHandler Failed;

	/// <summary>
	/// destroyWhenFinished is turned off because the same service is reused for the index and then
	/// for every item.
	/// </summary>
	public ContentDownloader(GameObject go, String bucket)
	{
		this.bucket = bucket;
		downloadService = go.AddComponent<DownloadService>();
		downloadService.destroyWhenFinished = false;
	}
	
	/// <summary>
	/// The temp folder must exist before the index is saved into it; the index handlers are
	/// unsubscribed again in either index callback.
	/// </summary>
	public void CheckForNewContent()
	{
		String tmpDir = Application.persistentDataPath + "/" + tempDirName;
		if(!Directory.Exists(tmpDir))
		{
			Directory.CreateDirectory(tmpDir);
		}
		
		String url = GetItemURL(indexFileName);
		if(url != null)
		{
			downloadService.Failed += OnIndexDownloadFailed;
			downloadService.Downloaded += OnIndexDownloaded;
			downloadService.download(url, tmpDir + "/" + indexFileName);
		}
		else
		{
			UtilScript.Log("Platform " + Application.platform + " not supported for content downloading");
			OnNoNewContent();
		}
	}
	
	/// <summary>
	/// With the local index and Content folder gone, the next check treats every non-deleted remote
	/// entry as new.
	/// </summary>
	public void Reset()
	{
		// Delete index
		String indexFile = Application.persistentDataPath + "/" + indexFileName;
		if(File.Exists(indexFile))
		{
			File.Delete(indexFile);
		}
		
		// Delete Content
		String contentDir = GetContentPath ();
		if(Directory.Exists(contentDir))
		{
			Directory.Delete(contentDir, true);
		}
	}
	
	public static String GetContentPath()
	{
		return Application.persistentDataPath + "/" + contentDirName;
	}
	
	public void Dispose()
	{
		UnityEngine.Object.Destroy(this.downloadService);
		this.downloadService = null; 
	}
	
	/// <summary>
	/// The address is the GAME_CONTENT_URL environment variable if set, otherwise the built-in
	/// base, followed by bucket/platform/app version. Each '/'-separated part of the file name is
	/// escaped on its own, so folder separators survive.
	/// </summary>
	private String GetItemURL(String fileName)
	{
		String[] fileParts = fileName.Split ('/');
		
		String location = (Environment.GetEnvironmentVariable("GAME_CONTENT_URL") ?? baseURL) + this.bucket + "/" + GetPlatformName() + "/" + TelmeTra.TelmeTraPlatform.getAppVersion();
		for (int i = 0; i < fileParts.Length; i ++ )
		{
			location = location + "/" + WWW.EscapeURL( fileParts[i] );
		}
		
		UtilScript.Log("DLC url: " + location);
		return location;
	}
	
	/// <summary>
	/// Maps the runtime to the folder name used in item URLs; both desktop editors share "Editor",
	/// and any other platform falls back to "Standalone".
	/// </summary>
	public static String GetPlatformName()
	{
		switch(Application.platform)
		{
		case RuntimePlatform.Android:
			return "Android";
		case RuntimePlatform.IPhonePlayer:
			return "iOS";
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.WindowsEditor:
			return "Editor";
		}
		
		return "Standalone";
	}
	
	#region Callbacks
	
	private void OnIndexDownloadFailed(string error)
	{
		UtilScript.Log("Index download failed: " + error);
		
		this.downloadService.Failed -= OnIndexDownloadFailed;
		this.downloadService.Downloaded -= OnIndexDownloaded;
		
		OnFailed(error);
	}
	
	private void OnIndexDownloaded(string path)
	{
		this.downloadService.Failed -= OnIndexDownloadFailed;
		this.downloadService.Downloaded -= OnIndexDownloaded;
		
		// A malformed remote index aborts the whole update before any local file is touched.
		Dictionary<string, ContentItem> newItems = LoadItems(path);
		if(newItems == null)
		{
			OnFailed("Invalid content index");
			return;
		}
		
		String indexFile = Application.persistentDataPath + "/" + indexFileName;
		if(File.Exists(indexFile))
		{
			currentItems = LoadItems(indexFile);
		}
		else
		{
			currentItems = new Dictionary<string, ContentItem>();
		}
		
		// currentItems must be loaded first, since BuildDownloadList compares against it.
		List<ContentItem> downloadList = this.BuildDownloadList(newItems);
		
		if(downloadList.Count > 0)
		{
			// The coroutine runs on the DownloadService component because this class is not a
			// MonoBehaviour.
			this.downloadService.StartCoroutine(this.FetchItems(downloadList));
		}
		else
		{
			this.OnNoNewContent();
		}
	}
	
	/// <summary>
	/// Parses "name hash version" lines and skips blank ones. Any line with fewer than three
	/// fields, or with a non-integer version, makes the whole result null.
	/// </summary>
	private static Dictionary<string, ContentItem> LoadItems(string path)
	{
		UtilScript.Log("Loading index from " + path);
		
		Dictionary<string, ContentItem> items = new Dictionary<string, ContentItem>();
		StreamReader reader = new StreamReader(path);
		string line;
		while((line = reader.ReadLine()) != null)
		{
			line = line.Trim();
			if(line.Length == 0)
				continue;
			
			// A null separator splits on whitespace, so names containing spaces arrive as several
			// fields.
			string[] fields = line.Split((char[])null);
			if(fields.Length < 3)
			{
				reader.Close();
				return null;
			}
			
			ContentItem item = new ContentItem();
			item.fileName = fields[0];
			// Everything except the last two fields is rejoined with single spaces as the name;
			// for "maps/level one.dat ab12 4", the name is "maps/level one.dat", the hash is
			// "ab12" and the version is 4.
			for(int i = 1; i < fields.Length - 2; i ++ )
			{
				item.fileName += " " + fields[i];
			}
			item.hash = fields[fields.Length - 2];
			
			try
			{
				item.version = Convert.ToInt32(fields[fields.Length - 1]);
			}
			catch(FormatException)
			{
				reader.Close();
				return null;
			}
			
			// Dictionary.Add throws on a repeated file name, so an index must list each name once.
			items.Add(item.fileName, item);
		}
		reader.Close();
		
		return items;
	}
	
	private List<ContentItem> BuildDownloadList(Dictionary<string, ContentItem> newItems)
	{
		List<ContentItem> downloadList = new List<ContentItem>();
		
		foreach(KeyValuePair<string, ContentItem> kv in newItems)
		{
			ContentItem newItem = kv.Value;
			// Names that resolve outside the Content folder or the temp folder, such as
			// "../index.txt", are skipped.
			if(!IsInsideFolder(GetContentPath(), newItem.fileName) ||
			   !IsInsideFolder(Application.persistentDataPath + "/" + tempDirName, newItem.fileName))
			{
				UtilScript.Log("Skipping invalid content file name " + newItem.fileName);
				continue;
			}
			ContentItem currentItem;
			bool haveItemLocally = this.currentItems.TryGetValue(newItem.fileName, out currentItem);
			// A file is fetched when it is absent locally or has a lower version; an equal or
			// higher local version is left alone.
			bool needsDownload = !haveItemLocally || currentItem.version < newItem.version;
			
			if(needsDownload)
			{
				// A "-" hash marks a removal: the local file is deleted, and its entry in
				// currentItems is left as it was.
				if(newItem.hash.Equals("-"))
				{
					// -> File is deleted!
					UtilScript.Log(newItem.fileName + " was deleted");
					String path = GetContentPath() + "/" + newItem.fileName;
					if(File.Exists(path))
					{
						File.Delete(path);
					}
				}
				else
				{
					UtilScript.Log("Found new version (" + newItem.version + ") of " + newItem.fileName) ;
					downloadList.Add(newItem);
				}
			}
		}
		
		return downloadList;
	}
	
	private static bool IsInsideFolder(string baseDir, string fileName)
	{
		// The trailing separator keeps a sibling such as "ContentX/a" from passing as inside
		// "Content".
		string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		string full = Path.GetFullPath(baseDir + "/" + fileName);
		return full.StartsWith(root, StringComparison.Ordinal);
	}
	
	/// <summary>
	/// Downloads the files one after another, polling each frame until the service stops, then
	/// unhooks the item handlers, removes the temp folder, saves the index and raises NewContent.
	/// </summary>
	private IEnumerator FetchItems(List<ContentItem> list)
	{
		int count = list.Count;
		int current = 0;
		
		UtilScript.Log("Downloading " + count + " content files");
		
		this.downloadService.Failed += OnItemDownloadFailed;
		this.downloadService.Downloaded += OnItemDownloaded;
		
		Downloading(0);
		
		foreach(ContentItem newItem in list)
		{
			currentFetch = newItem;
			
			String path = Application.persistentDataPath + "/" + tempDirName + "/" + newItem.fileName;
			
			String dir = Path.GetDirectoryName(path);
			if(Directory.Exists(dir) == false)
			{
				Directory.CreateDirectory(dir);
			}
			
			this.downloadService.download(GetItemURL(newItem.fileName), path);
			
			while(this.downloadService.IsRunning())
			{
				// Overall progress: with count 4, current 1 and item progress 0.5, the value
				// reported is 0.375.
				this.Downloading((current + this.downloadService.progress) / (float)count);
				yield return 0;
			}
			
			current++;
		}
		
		Downloading(1.0f);
		
		this.downloadService.Failed -= OnItemDownloadFailed;
		this.downloadService.Downloaded -= OnItemDownloaded;
		
		// Deleting the staging tree also discards any file whose hash did not match, since only
		// verified files were moved out.
		Directory.Delete(Application.persistentDataPath + "/" + tempDirName, true);
		
		writeIndex();
		
		this.OnNewContent();
	}
	
	
	private void OnItemDownloadFailed(string error)
	{
		UtilScript.Log(currentFetch.fileName + " download failed: " + error);
		currentFetch = null;
	}
	
	/// <summary>
	/// Hashes the staged file and moves it into Content only on an exact, case-sensitive match with
	/// the index hash; on a mismatch the index entry stays unchanged, so that file is requested
	/// again next time.
	/// </summary>
	private void OnItemDownloaded(string path)
	{
		String hash = ComputeHash(path);
		if(hash.Equals(currentFetch.hash))
		{
			String newPath = GetContentPath() + "/" + currentFetch.fileName;
			
			String dir = Path.GetDirectoryName(newPath);
			if(Directory.Exists(dir) == false)
			{
				Directory.CreateDirectory(dir);
			}
			
			if(File.Exists(newPath))
			{
				File.Delete(newPath);
			}
			
			File.Move(path, newPath);
			
			// Recording the entry here is what makes writeIndex persist the new version.
			this.currentItems[currentFetch.fileName] = currentFetch;
			UtilScript.Log(currentFetch.fileName + " downloaded successfully");
		}
		else
		{
			UtilScript.Log("Hash mismatch for " + currentFetch.fileName + ", file hash is " + hash + ", should be " + currentFetch.hash);
		}
	}
	
	private string ComputeHash(string path)
	{
		SHA1 sha1 = new SHA1Managed();
		FileStream file = new FileStream(path, FileMode.Open);
		byte[] hashBytes = sha1.ComputeHash(file);
		file.Close();
		
		return ToHexString(hashBytes);
	}
	
	/// <summary>
	/// Two lowercase hex digits per byte, so 0x0A becomes "0a" and a SHA-1 gives 40 characters;
	/// index hashes must use the same form.
	/// </summary>
	private string ToHexString(byte[] data)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder(data.Length * 2);
		
		for(int i = 0; i < data.Length; i++)
		{
			sb.AppendFormat("{0:x2}", data[i]);
		}
		
		return sb.ToString();
	}
	
	/// <summary>
	/// Overwrites the local index with currentItems, in the same "name hash version" layout that
	/// LoadItems reads.
	/// </summary>
	private void writeIndex()
	{
		StreamWriter writer = new StreamWriter(Application.persistentDataPath + "/" + indexFileName);
		foreach(KeyValuePair<string, ContentItem> kv in currentItems)
		{
			writer.WriteLine(kv.Value.fileName + " " + kv.Value.hash + " " + kv.Value.version);
		}
		writer.Close();
	}
	
	private void OnNewContent()
	{
		UtilScript.Log("New content downloaded!");
		if(NewContent != null)
		{
			NewContent();
		}
	}
	
	private void OnNoNewContent()
	{
		UtilScript.Log("No new content available");
		if(NoNewContent != null)
		{
			NoNewContent();
		}
	}
	
	private void OnFailed(string error)
	{
		UtilScript.Log("Content downloading failed: " + error);
		if(Failed != null)
		{
			Failed(error);
		}
	}
	
	#endregion
}
