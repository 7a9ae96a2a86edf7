using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class NetworkTimeTests
{
	[Fact]
	public void FetchTimeAsksTheTimeServerAndWithoutAnAnswerHasNoTime()
	{
		Environment.SetEnvironmentVariable("GAME_NTP_SERVER", "127.0.0.1:" + NTP.NtpServer.Start(0));
		TestSetup.FreshEngine();
		EngineHost.LoadScene("LoadGame");
		Assert.True(ContentStandIn.FramesUntil(() => FetchTime.GetInstance() != null && FetchTime.GetInstance().NtpAvailable()));
		FetchTime time = FetchTime.GetInstance();
		KeychainPrefsTests.ForgetCloudSave();
		Assert.True(time.TimeHasBeenFetched());
		Assert.InRange((time.GetNtpUtcTime() - DateTime.UtcNow).Duration(), TimeSpan.Zero, TimeSpan.FromSeconds(2));
		Assert.InRange((time.GetNtpTime() - DateTime.Now).Duration(), TimeSpan.Zero, TimeSpan.FromSeconds(2));

		// A server that does not answer: past the 30 s wait the time is forgotten (callers see MinValue and
		// use the device clock) and asked for again, which finds the server answering by then.
		UdpClient silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
		Environment.SetEnvironmentVariable("GAME_NTP_SERVER", "127.0.0.1:" + ((IPEndPoint)silent.Client.LocalEndPoint).Port);
		try
		{
			TestSetup.FreshEngine();
			time = new GameObject("time").AddComponent<FetchTime>();
			while (Time.time < 29f) EngineHost.Frame();
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_NTP_SERVER", "127.0.0.1:" + NTP.NtpServer.Start(0));
		}
		while (Time.time < 30.3f) EngineHost.Frame();
		silent.Close();
		Assert.False(time.NtpAvailable());
		Assert.Equal(DateTime.MinValue, time.GetNtpTime());
		Assert.False(time.TimeHasBeenFetched());
		Assert.True(ContentStandIn.FramesUntil(() => time.NtpAvailable()));
	}
}
