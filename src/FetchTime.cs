using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Net.Sockets;

public class FetchTime : MonoBehaviour
{
	private System.TimeSpan? ntpError;

	private static FetchTime instance;
	
	private DateTime networkDateTime;

	private bool running;

	private const float THREAD_DEATH_TIMEOUT = 30;
	
	private const string TIME_SERVER = "pool.ntp.org";

	public static FetchTime GetInstance()
	{
		return instance;
	}
	
	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		
		DontDestroyOnLoad(gameObject);
	}
	
	void Start()
	{
		GetNetworkTime(TIME_SERVER);
	}
	
	void OnApplicationPause(bool paused)
	{
		// Happens when restored
		if (!paused)
			GetNetworkTime(TIME_SERVER);
	}
	
	/// <summary>
	/// Checks to see if Time has already been fetched before.
	/// </summary>
	/// <returns>
	/// <c>true</c> if Time has been fetched before; otherwise, <c>false</c>.
	/// </returns>
	public bool TimeHasBeenFetched()
	{
		bool retVal = DateTime.MinValue != GetNtpTime();

		return retVal;
	}

  public void GetNetworkTime(string ntpServer = TIME_SERVER)
  {
		StartCoroutine(GetNetworkTimeInternal(ntpServer));
	}

	IEnumerator GetNetworkTimeInternal(string ntpServer)
	{
		if(running)
			yield break;
		running = true;

		// Let game get-to a stable state before starting the thread.
		for (int i=0; i<5; ++i)
			yield return null;

		FetchTimeThread threadObj = new FetchTimeThread(ntpServer);
		Thread thread = new Thread(new ThreadStart(threadObj.Run));
		float stop = Time.time + THREAD_DEATH_TIMEOUT;
		
		thread.Start();
		
		while(!threadObj.result.HasValue)
		{
			if(stop < Time.time)
			{
				SetToday(DateTime.MinValue);
				
				thread.Join();
				
				running = false;
				GetNetworkTime(ntpServer);
				yield break;
			}
			
			yield return null;
		}

		SetToday(threadObj.result.Value);
		running = false;
	}
	
	// Compare "now" to "today" to get delta between Device clock and NTP time.
	void SetToday(DateTime today)
	{
		if(DateTime.MinValue != today)
		{
			ntpError = DateTime.Now.Subtract(today);
		}
		else
		{
			ntpError = null;
		}
	}
	
	public DateTime GetNtpTime()
	{
		if (!ntpError.HasValue)
		{
			return DateTime.MinValue;
		}
		return DateTime.Now.Subtract(ntpError.Value);
	}

	public bool NtpAvailable()
	{
		if (!ntpError.HasValue)
		{
			return false;
		}
		return true;
	}

	public DateTime GetNtpUtcTime()
	{
		if (!ntpError.HasValue)
		{
			return DateTime.MinValue;
		}
		return DateTime.UtcNow.Subtract(ntpError.Value);
	}
}
