// Stand-in for Prime31's Facebook Graph client: requests are answered by FacebookGraph on the next frame, as the plugin calls back.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public enum HTTPVerb
	{
		GET,
		POST
	}

	public class Facebook
	{
		static Facebook shared;

		public static Facebook instance
		{
			get
			{
				if (shared == null)
				{
					shared = new Facebook();
				}
				return shared;
			}
		}

		public string accessToken
		{
			get { return FacebookGraph.AccessToken; }
		}

		public void graphRequest(string path, Action<string, object> completionHandler)
		{
			graphRequest(path, HTTPVerb.GET, null, completionHandler);
		}

		public void graphRequest(string path, HTTPVerb verb, Action<string, object> completionHandler)
		{
			graphRequest(path, verb, null, completionHandler);
		}

		public void graphRequest(string path, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			SdkDispatch.Later(() =>
			{
				string error;
				object result = FacebookGraph.Answer(path, verb, parameters, out error);
				if (completionHandler != null)
				{
					completionHandler(error, result);
				}
			});
		}
	}
}
