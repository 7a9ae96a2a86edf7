/*
 * Downloads images by URL, keeps their bytes in memory, and hands them to observers through
 * PicAvailable. LoadImage answers at once from the cache, joins an observer to a download already
 * running for the same URL, or starts a new download coroutine. The coroutine waits while ten
 * downloads are running, then fetches, caches and notifies every observer still registered for
 * that URL. A failed download notifies nobody and caches nothing, so a later LoadImage for that
 * URL tries again. The dictionaries are created in Start, so LoadImage must not run before Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NetworkPicCache : MonoBehaviour {
	
	public interface IObserver {
		void PicAvailable(string url, byte[] jpgData);
	};
	
	private const int MAX_REQUESTS = 10;
	private const bool DEBUG = false;
	
	private static NetworkPicCache sharedInstance;
	
	public static NetworkPicCache Instance { get { return sharedInstance; } }
	
	private void Log(string msg)
	{
		if (DEBUG)
			Debug.Log("(NetworkPicCache) "+msg);
	}
	

	void Awake()
	{
		// Each Awake overwrites the static instance, so the most recently awakened cache is the
		// one Instance returns.
		sharedInstance = this;
		DontDestroyOnLoad(gameObject);
	}
	
	void Start()
	{
		cachedPics = new Dictionary<string, byte[] >();
		liveRequests = new Dictionary<string, HashSet<IObserver> >();
	}
	
	public void LoadImage(string url, IObserver observer)
	{
		byte[] bytes = null;
		if (cachedPics.TryGetValue(url, out bytes))
		{
			// found already downloaded image in cache
			Log("Cache hit for '"+url+"'");
			observer.PicAvailable(url, bytes);
		}
		else
		{
			HashSet<IObserver> requests = null;
			if (liveRequests.TryGetValue(url, out requests))
			{
				// request for this url is already in flight
				Log("Adding to existing request '"+url+"'");
				requests.Add(observer);
			}
			else
			{
				StartCoroutine(DownloadImage(url, observer));
			}
		}
	}
	
	// Call this to indicate you no longer care about this observer for any request
	public void RemoveObserver(IObserver observer)
	{
		// remove this observer from any outstanding request(s)
		foreach (KeyValuePair<string, HashSet<IObserver> > pair in liveRequests)
		{
			// Observers removed here get no PicAvailable when the download finishes; cached hits
			// already delivered are unaffected.
			pair.Value.Remove(observer);
		}	
	}
	
	private IEnumerator DownloadImage(string url, IObserver observer)
	{
		// The entry is registered before waiting for a free slot, so LoadImage calls made while
		// this download is queued join it instead of starting a second one.
		liveRequests[url] = new HashSet<IObserver>();
		liveRequests[url].Add(observer);
		
		// Polls once per frame; with ten downloads running, an eleventh waits here until one of
		// them decrements requestCount.
		while (requestCount >= MAX_REQUESTS)
		{
			yield return null;
		}
		
		requestCount++;
		
		WWW www = new WWW (url);
		yield return www;
		
		if (www.error == null && www.bytes != null) 
		{
			var jpgBytes = www.bytes;
			// cache the data
			CacheResponse(url, jpgBytes);
			
			// broadcast to all live observers for this url
			HashSet<IObserver> observers = liveRequests[url];
			foreach (IObserver liveObserver in observers)
			{
				liveObserver.PicAvailable(url, jpgBytes);
			}
			
			Log("Downloaded image '"+url+"'");
		} 
		else 
		{
			Log("Download failed for '"+url+"': "+www.error);
		}	
		
		requestCount--;
		// Removing the entry afterwards lets a failed URL be requested again, while successful
		// ones are served from cachedPics.
		liveRequests.Remove(url);
	}
	

	private void CacheResponse(string url, byte[] bytes)
	{
		cachedPics[url] = bytes;
	}
	
	private Dictionary<string, byte[] > cachedPics;
	private Dictionary<string, HashSet<IObserver> > liveRequests;
	private int requestCount = 0;
	
}
