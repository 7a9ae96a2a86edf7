/*
 * Keeps a remote text file in sync with a local copy and hands its contents to the subclass's
 * Parse. On Awake the cached copy is parsed, read from persistent storage when its stored MD5 hash
 * matches, and otherwise from Resources. Start, resume from pause, settings changes and A/B tag
 * changes each call StartDownloadIfNeeded, which compares the version listed in FetchSettings with
 * the last version saved in PlayerPrefs and limits repeat downloads to one per 15 minutes. A
 * download runs two coroutines that share the didSucceed, didTimeOut and downloadingVersion flags,
 * and whichever finishes first decides whether the response is used.
 */
using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using P31RestKit;

public abstract class FetchService : MonoBehaviour{
	private const float MinTimeBetweenDownloads = 900; //15 minutes
	public const string VersionsJSONObject = "FileVersions";
	public float timeOut = 15;
	
	private bool didSucceed = true;
	private bool didTimeOut = false;
	private int? downloadingVersion = null; // Will be null if we're not already downloading this file. else It will be the version we are downloading
	
	protected abstract string BaseKeyString();
	protected abstract string RemoteFile();
	protected abstract void Parse(string contents); //Need to assign your values to the file from this
	
	/// <summary>
	/// The URL is the GAME_CONTENT_URL environment variable or the built-in host, then bucket
	/// folder, platform path, version, path segment and remote file name, joined by slashes.
	/// </summary>
	protected string GetURL(bool forceDefault, out bool usedDefault){
		string configuredPath = null;
		string path = "default";
		usedDefault = true;
		if(!forceDefault && !String.IsNullOrEmpty(configuredPath)){
			path = configuredPath;
			usedDefault = false;
		}
		
		return (Environment.GetEnvironmentVariable("GAME_CONTENT_URL") ?? "https://content.gamecdn.example/") + 
			GameConstants.bucketFolder + "/" +
				GameConstants.app_platform_path + "/" +
				GameConstants.versionNumber + "/" +
				path + "/" +
				RemoteFile();
	}
	
	
	protected virtual string ResourcesPath() { //Just the file path without the extension
		return null;
	}
	
	protected virtual string LocalCacheFile(){
		return null;
	}
	
	protected virtual bool DisableDownload(){
		return false;
	}
	
	protected virtual bool DisableVersioning(){
		return false;
	}
	
	protected virtual string ReadCachedContents(){ //Attempts to read from disk then resources -- in this order
		
		if(LocalCacheFile() != null){
			string fileContents = ReadFromDisk();
			if(fileContents != null){
				return fileContents;
			}
		}
		
		if(ResourcesPath() != null){
			//For those devices who's operating systems can't unzip from Google Play, so we have the files in resources and pick them up the first time.
			TextAsset asset = Resources.Load(ResourcesPath(), typeof(TextAsset)) as TextAsset; 
			if(asset != null){
				return asset.text;
			}
		}
		return null;
	}
	
	#region Constant generated strings
	private string LastSuccessfulDownloadKey(){
		return BaseKeyString() + "LastDownload";
	}
	
	private string LastVersionDownloadKey(){
		return VersionsJSONObject + BaseKeyString();
	}
	
	private string LastVersionSignatureKey(){
		return BaseKeyString() + "Signature";
	}
	#endregion
	
	/// <summary>
	/// Returns the MD5 digest of the UTF-8 bytes as 32 lowercase hex characters; WaitForRequest
	/// stores it for each downloaded file and ReadFromDisk recomputes it to reject a cached file
	/// that no longer matches.
	/// </summary>
	public string trustworthySig(string input){
		MD5 md5 = new MD5CryptoServiceProvider();
		byte[] bytes = (new UTF8Encoding()).GetBytes(input);
		bytes = md5.ComputeHash(bytes);
		StringBuilder sb = new StringBuilder();
		foreach(byte b in bytes){
			sb.Append(b.ToString("x2").ToLower());
		}
		return sb.ToString();
	}
	
	/// <summary>
	/// Parsing the cached copy here makes the values usable before Start and before any download
	/// finishes.
	/// </summary>
	protected virtual void Awake() {
		string file = ReadCachedContents();
		if(file != null){
			Parse(file);
		}
	}

	// Use this for initialization
	protected virtual void Start () {
		StartDownloadIfNeeded(true);
		NativeEventDispatcher.NewABTag += ABTagUpdated;
		FetchSettings.SettingsChangedEvent += SettingsChanged;
	}
	
	/// <summary>
	/// The events are static, so without removing the handlers they would keep calling into this
	/// destroyed component.
	/// </summary>
	protected virtual void OnDestroy(){
		NativeEventDispatcher.NewABTag -= ABTagUpdated;
		FetchSettings.SettingsChangedEvent -= SettingsChanged;
	}
	
	protected virtual void OnApplicationPause(bool paused){
		if(!paused){
			StartDownloadIfNeeded(false);
		}
	}
	
	private void ABTagUpdated(){
		if(didSucceed || didTimeOut){
			StartDownloadIfNeeded(true);
		}
	}
	
	private void SettingsChanged(){
		StartDownloadIfNeeded(false);
	}
		
	/// <summary>
	/// The Seconds since epoch (1970/01/01) the last download succeeded. Returns 0 if no preference is found
	/// </summary>
	private float LastDownloadTime(){
		return PlayerPrefs.GetFloat(LastSuccessfulDownloadKey(), 0);
	}
	
	private enum CacheStatus{
		Valid,
		Invalid,
		Ignored,
	}
	
	/// <summary>
	/// Example: FetchSettings lists version 4 under FileVersions for this key and PlayerPrefs holds
	/// 3, so the result is Invalid; a missing cloud entry reads as -1 and gives Ignored, as does a
	/// version that is already downloading.
	/// </summary>
	private CacheStatus CachedVersionStatus() {
		if(DisableVersioning()) {
			return CacheStatus.Ignored;
		}
						
		int cloudVersion = FetchSettings.GetInstance.GetSetting(-1, VersionsJSONObject, BaseKeyString());
		int localVersion = PlayerPrefs.GetInt(LastVersionDownloadKey(), -1);
		
		if (cloudVersion < 0) {
			return CacheStatus.Ignored;
		}
		else if(downloadingVersion != null && downloadingVersion.Value == cloudVersion) {
			return CacheStatus.Ignored;
		}
		else {
			return localVersion == cloudVersion ? CacheStatus.Valid : CacheStatus.Invalid;
		}
	}
	
	/// <summary>
	/// Valid returns at once and Invalid downloads regardless of time; Ignored downloads on a full
	/// boot, when no success is recorded, or when now and the last success are more than 900
	/// seconds apart in either direction. Example: last success at 1000, now 1800, no full boot:
	/// 800 is under 900, so nothing is fetched.
	/// </summary>
	private void StartDownloadIfNeeded(bool fullBootup){
		if(DisableDownload()){
			return;
		}
		
		CacheStatus status = CachedVersionStatus();
		bool downloadIfTimePasses = false;
		switch(status) { 
			case CacheStatus.Valid:
				return;
			case CacheStatus.Invalid:
				downloadIfTimePasses = true;
				break;
			//Nothing needs to be added here. the existing logic will take care of the ignored
		}
		
		float lastDownload = LastDownloadTime();
		float currentTime = UtilScript.CurrentUnixTime();
		if(downloadIfTimePasses || fullBootup || lastDownload == 0 || Mathf.Abs(currentTime - lastDownload) > MinTimeBetweenDownloads){
			DownloadLatest();
		}
	}
	
	/// <summary>
	/// Stopping all coroutines first cancels any earlier request and timer so their flags cannot
	/// affect this one; the expected version is recorded so that CachedVersionStatus ignores it
	/// while it downloads.
	/// </summary>
	private void DownloadLatest(bool forceDefault = false){
		didTimeOut = false;
		didSucceed = false;
		try {
			StopAllCoroutines();
			downloadingVersion = FetchSettings.GetInstance.GetSetting(-1, VersionsJSONObject, BaseKeyString());
			
			bool usedDefault;
			string url = GetURL(forceDefault, out usedDefault);
			
			Debug.Log(name + ": Fetching from: " + url);
			StartCoroutine(TimeOut(timeOut));
			WWW www = new WWW(url);
			StartCoroutine(WaitForRequest(www, !usedDefault));
		} catch(Exception e) {
			downloadingVersion = null;
			didTimeOut = true;
			UtilScript.LogError(name + ": Error starting download: " + e.Message);
		}
	}
	
	/// <summary>
	/// Measures against realtimeSinceStartup; if the request has not returned by the deadline,
	/// WaitForRequest later discards its result.
	/// </summary>
	private IEnumerator TimeOut(float timeout) {
		float waitTime = Time.realtimeSinceStartup + timeout;
		while (Time.realtimeSinceStartup < waitTime) {
			yield return new WaitForSeconds(0.5f);
		}
		
		if(!didSucceed){
			downloadingVersion = null;
			didTimeOut = true;
		}
	}
	
	/// <summary>
	/// Runs only if the timeout has not fired first; setting didSucceed here tells TimeOut the
	/// request returned, whatever its outcome.
	/// </summary>
	private IEnumerator WaitForRequest(WWW www, bool tryDefaultOnFailure) {
		yield return www;
		// check for errors
		if(!didTimeOut){
			downloadingVersion = null;
			didSucceed = true;
			
			bool wwwSuccess = www.error == null && www.text != null && 
				www.text != null && !www.text.Contains("<Error><Code>"); // Pulling off S3 on timeout, we actually didn't get an error...
			
			if (wwwSuccess) {
				
				Parse (www.text);
				WriteToDisk(www.text);
				// The signature is taken from the same text written to disk, so the next
				// ReadFromDisk accepts it; the version is read after Parse, so for FetchSettings
				// itself it comes from the settings just parsed.
				PlayerPrefs.SetString(LastVersionSignatureKey(), trustworthySig(www.text));
				int cloudVersion = FetchSettings.GetInstance.GetSetting(-1, VersionsJSONObject, BaseKeyString());
				PlayerPrefs.SetInt(LastVersionDownloadKey(), cloudVersion);
				PlayerPrefs.SetFloat(LastSuccessfulDownloadKey(), UtilScript.CurrentUnixTime());
			} else {
				UtilScript.LogError(name + ": Error downloading: WWW Error: " + www.error);	
				if (tryDefaultOnFailure) {
					DownloadLatest(true);
				}
			}
		}
	}

	private string PersistantFilePath(){
		return Application.persistentDataPath + "/" + LocalCacheFile();
	}
	
	/// <summary>
	/// Overwrites any previous copy; a failed write is only logged, so the next Awake falls back to
	/// Resources.
	/// </summary>
	private void WriteToDisk(string contents){
		if(LocalCacheFile() == null){
			return;
		}
		
		string fullPath = PersistantFilePath();
		try{
			StreamWriter writer = File.CreateText(fullPath);
			writer.Write(contents);
			writer.Close();
		}catch(Exception e){
			UtilScript.Log("Failed to write to path! (" + fullPath + ")");
		}
	}
	
	/// <summary>
	/// A read error or a hash mismatch returns null, which makes ReadCachedContents try Resources
	/// next.
	/// </summary>
	private string ReadFromDisk(){
		if(LocalCacheFile() == null){
			return null;
		}
		
		string fullPath = PersistantFilePath();
		try{
			StreamReader reader = File.OpenText(fullPath);
			string fileContents = reader.ReadToEnd();
			reader.Close();
			string trustSig = PlayerPrefs.GetString(LastVersionSignatureKey(), String.Empty);
			if(trustSig != trustworthySig(fileContents)){
				UtilScript.Log("Cached has been tampered with or never properly established! (" + fullPath + ")");
				return null;
			}
			return fileContents;
		}catch(Exception e){
			UtilScript.Log("Failed to open cached file! (" + fullPath + ")");
		}
		return null;
	}
}
