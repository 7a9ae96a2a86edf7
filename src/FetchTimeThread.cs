/*
 * Queries a time server over UDP on a worker thread and publishes the result as local time through
 * a lock-guarded nullable property. The constructor picks the server and port. Run resolves the
 * name, sends a 48-byte request and reads reply bytes 40 to 47 as a timestamp counted from 1900.
 * Every failure path sets both results to DateTime.MinValue instead, so a caller polling result
 * sees a value once Run returns.
 */
using UnityEngine;
using System;
using System.Net.Sockets;
using System.Net;
using System.Threading;

// Use with the ".Net" version of SimpleThread.cs with semaphores.

public class FetchTimeThread
{
	object locker = new object();
	string ntpServer;
	int ntpPort = 123;

	// The storage for the result. 
	// Access this from outside the thread! (because it's thread-safe!)
	public DateTime? result
	{
		// The worker thread writes these properties and the main-thread poller reads them, so both
		// sides go through locker.
		get { lock(locker) { return _dateTime; } }
		set { lock(locker) { _dateTime = value; } }
	}
	
	public DateTime? nonClobberResult
	{
		get { lock(locker) { return _ncDateTime; } }
		set { lock(locker) { _ncDateTime = value; } }
	}
	
	DateTime? _dateTime = null;
	DateTime? _ncDateTime = null;
	
	public FetchTimeThread(string address)
	{
		// The GAME_NTP_SERVER environment variable overrides the passed address, and a "host:port"
		// form is split, e.g. "host:1234" gives server "host" and port 1234; without a colon the
		// port stays 123.
		ntpServer = Environment.GetEnvironmentVariable("GAME_NTP_SERVER") ?? address;
		if (ntpServer.Contains(":"))
		{
			ntpPort = int.Parse(ntpServer.Substring(ntpServer.IndexOf(':') + 1));
			ntpServer = ntpServer.Substring(0, ntpServer.IndexOf(':'));
		}
	}

	public void Run()
	{
		IPAddress [] addressList = null;
		
		try
		{
			// Gets IPAddress, but returns type that doesn't work with newer WP8 devices.  SO, Converting GetHostEntry to BeginGetHostEntry with an asynchronous callback wait.
			IAsyncResult res = Dns.BeginGetHostEntry(ntpServer, null, null);

			// Polls every 200 ms and gives up after the sixteenth sleep, about 3.2 s, without
			// calling EndGetHostEntry.
			int i = 0;
			while(!res.IsCompleted)
			{
				Thread.Sleep(200);
				i++;

				if(i > 15)
				{
					Debug.LogError("FetchTimeThread.Run() stop TIMEOUT");
					result = DateTime.MinValue;
					nonClobberResult = DateTime.MinValue;
					return;
				}
			}

			addressList = Dns.EndGetHostEntry(res).AddressList;
		}
		catch(System.Net.Sockets.SocketException)
		{
			Debug.LogError("FetchTimeThread.Run() stop SOCKET EXCEPTION");
			result = DateTime.MinValue;
			nonClobberResult = DateTime.MinValue;
			return;
		}

		if(null == addressList || 0 == addressList.Length)
		{
			result = DateTime.MinValue;
			nonClobberResult = DateTime.MinValue;
			Debug.LogError("FetchTimeThread.Run() stop NO ADDRESS");
			return;
		}

		IPEndPoint ipEndPoint = new IPEndPoint(addressList[0], ntpPort);

		Socket s = new Socket (ipEndPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);

		byte[] ntpData = new byte[48];
		ntpData [0] = 0x1B;
		for (int i = 1; i < 48; i++)
		{
			ntpData [i] = 0;
		}

		try
		{
			s.Connect (ipEndPoint);

			s.Send (ntpData);

			// A reply not received within 1500 ms throws a SocketException, which is handled below
			// like a send failure.
			s.ReceiveTimeout=1500;
			
			s.Receive (ntpData);
		}
		catch(System.Net.Sockets.SocketException)
		{
			s.Close ();
			Debug.LogError("FetchTimeThread.Run() stop RECEIVE EXCEPTION");
			result = DateTime.MinValue;
			nonClobberResult = DateTime.MinValue;
			return;
		}
		
		const byte offset = 40;
		ulong hones = 0;
		ulong rest = 0;
		
		for (int i = 0; i <= 3; i++) 
		{
			hones = 256 * hones + ntpData [offset + i];
		}
		
		for (int i = 4; i <= 7; i++)
		{
			rest = 256 * rest + ntpData [offset + i];
		}
		
		// hones holds whole seconds and rest a 32-bit fraction of a second, e.g. rest 0x80000000
		// adds 500 ms; milliseconds times 10000 gives 100 ns ticks.
		ulong inMs = (hones * 1000 + (rest * 1000) / 0x100000000L);
		s.Close ();
		
		TimeSpan span = TimeSpan.FromTicks ((long)inMs * 10000);
		
		DateTime dateTime = new DateTime (1900, 1, 1);
		dateTime += span;
		
		TimeSpan offsetAmount = TimeZone.CurrentTimeZone.GetUtcOffset (dateTime);
		
		result = dateTime + offsetAmount;
		nonClobberResult = dateTime + offsetAmount;
	}
}
