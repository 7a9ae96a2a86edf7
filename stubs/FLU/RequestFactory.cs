// Stand-in for FLU.RequestFactory: builds http://host:port/path?query URLs (a port written in the host, host:port, wins).
using System;
using System.Collections.Generic;
using System.Text;

namespace FLU
{
	public class RequestFactory
	{
		readonly string host;
		readonly int port;

		public RequestFactory(string host, int port)
		{
			int colon = host.LastIndexOf(':');
			if (colon > 0 && int.TryParse(host.Substring(colon + 1), out int hostPort))
			{
				this.host = host.Substring(0, colon);
				this.port = hostPort;
			}
			else
			{
				this.host = host;
				this.port = port;
			}
		}

		public string BuildRequest(string path, Dictionary<string, string> parameters)
		{
			StringBuilder sb = new StringBuilder("http://").Append(host).Append(':').Append(port);
			if (!path.StartsWith("/"))
			{
				sb.Append('/');
			}
			sb.Append(path);
			if (parameters != null && parameters.Count > 0)
			{
				char sep = path.IndexOf('?') >= 0 ? '&' : '?';
				foreach (KeyValuePair<string, string> p in parameters)
				{
					sb.Append(sep).Append(Uri.EscapeDataString(p.Key)).Append('=').Append(Uri.EscapeDataString(p.Value ?? ""));
					sep = '&';
				}
			}
			return sb.ToString();
		}
	}
}
