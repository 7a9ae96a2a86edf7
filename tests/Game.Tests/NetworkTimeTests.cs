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
		Assert.True(time.TimeHasBeenFetched());
		Assert.InRange((time.GetNtpUtcTime() - DateTime.UtcNow).Duration(), TimeSpan.Zero, TimeSpan.FromSeconds(2));
		Assert.InRange((time.GetNtpTime() - DateTime.Now).Duration(), TimeSpan.Zero, TimeSpan.FromSeconds(2));

		// A port where nothing answers: the time is forgotten, callers see MinValue and use the device clock.
		UdpClient closed = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
		int port = ((IPEndPoint)closed.Client.LocalEndPoint).Port;
		closed.Close();
		Environment.SetEnvironmentVariable("GAME_NTP_SERVER", "127.0.0.1:" + port);
		try
		{
			// Coming back from the background asks again.
			EngineHost.Pause(false);
			Assert.True(ContentStandIn.FramesUntil(() => !time.NtpAvailable()));
			Assert.Equal(DateTime.MinValue, time.GetNtpTime());
			Assert.False(time.TimeHasBeenFetched());
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_NTP_SERVER", "127.0.0.1:" + NTP.NtpServer.Start(0));
		}
	}
}
