// Stand-in for a network time server: a small SNTP responder on 127.0.0.1 answering with this machine's clock.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace NTP
{
	public static class NtpServer
	{
		static readonly object gate = new object();
		static UdpClient socket;

		// Starts answering on 127.0.0.1:port (0 picks a free port) and returns the port; a running responder is kept.
		public static int Start(int port)
		{
			lock (gate)
			{
				if (socket == null)
				{
					socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
					UdpClient s = socket;
					Thread t = new Thread(() => Serve(s));
					t.IsBackground = true;
					t.Name = "NTP stand-in";
					t.Start();
				}
				return ((IPEndPoint)socket.Client.LocalEndPoint).Port;
			}
		}

		public static void Stop()
		{
			lock (gate)
			{
				if (socket != null)
				{
					socket.Close();
					socket = null;
				}
			}
		}

		static void Serve(UdpClient s)
		{
			while (true)
			{
				IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
				byte[] request;
				try
				{
					request = s.Receive(ref from);
				}
				catch (SocketException)
				{
					return;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				if (request.Length < 48)
				{
					continue;
				}
				byte[] reply = new byte[48];
				int version = (request[0] >> 3) & 7;
				reply[0] = (byte)((version == 0 ? 4 : version) << 3 | 4);
				reply[1] = 1;
				reply[2] = request[2];
				reply[3] = 0xEC;
				reply[12] = (byte)'L';
				reply[13] = (byte)'O';
				reply[14] = (byte)'C';
				reply[15] = (byte)'L';
				Array.Copy(request, 40, reply, 24, 8);
				// The reference, receive and transmit times are one reading of this machine's
				// clock; a real server stamps arrival and sending separately and gives its last
				// synchronisation as the reference.
				DateTime now = DateTime.UtcNow;
				WriteTimestamp(reply, 16, now);
				WriteTimestamp(reply, 32, now);
				WriteTimestamp(reply, 40, now);
				try
				{
					s.Send(reply, reply.Length, from);
				}
				catch (SocketException)
				{
				}
				catch (ObjectDisposedException)
				{
					return;
				}
			}
		}

		static void WriteTimestamp(byte[] buffer, int offset, DateTime utc)
		{
			TimeSpan since = utc - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			ulong seconds = (ulong)(since.Ticks / TimeSpan.TicksPerSecond);
			ulong fraction = (ulong)(since.Ticks % TimeSpan.TicksPerSecond) * 0x100000000UL / TimeSpan.TicksPerSecond;
			for (int i = 0; i < 4; i++)
			{
				buffer[offset + i] = (byte)(seconds >> (24 - 8 * i));
				buffer[offset + 4 + i] = (byte)(fraction >> (24 - 8 * i));
			}
		}
	}
}
