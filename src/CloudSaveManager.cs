/*
 * Static front for cloud saving and sign-in. Each member forwards to GameServicesManager.Instance.
 * When no instance exists, the methods do nothing and the properties report false, so callers need
 * no null checks of their own.
 */
using System;
using UnityEngine;

public class CloudSaveManager
{	
	public static void Authenticate()
	{
		if(GameServicesManager.Instance == null)
			return;
		
		GameServicesManager.Instance.Authenticate(false);
	}
	
	public static void Logout()
	{
		if(GameServicesManager.Instance == null)
			return;		
		GameServicesManager.Instance.Logout();
	}

	public static void nowNeedsRestart()
	{
		if(GameServicesManager.Instance == null)
			return;
		
		GameServicesManager.Instance.nowNeedsRestart();
	}
	
	public static bool ShouldYield
	{
		get{
			if(GameServicesManager.Instance == null)
				return false;
			
			return GameServicesManager.Instance.ShouldYield;
		}
	}
	
	public static bool isAuthenticated
	{
		get{
			if(GameServicesManager.Instance == null)
				return false;
			
			return GameServicesManager.Instance.isAuthenticated;
		}
	}
	
	/// <summary>
	/// Passes the save bytes, total play time and pause flag through unchanged.
	/// </summary>
	public static void SaveGame( byte[] savedData, TimeSpan totalPlayTime, bool fromPause){
		if(GameServicesManager.Instance == null)
			return;
		
		GameServicesManager.Instance.SaveGame(savedData, totalPlayTime, fromPause);
	}
}
