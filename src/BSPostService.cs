/*
 * Builds and sends POST requests for subclasses: an optional JSON body, then the base default
 * headers, then any extra headers.
 */
using System.Text;
using System.Collections.Generic;
using MiniJSON;

public class BSPostService : BSBaseService {

	public BSPostService () {
	}

    protected void ExecuteServiceCall(string subpath, Dictionary<string, object> jsonData, Dictionary<string,string> headers = null)
	{
        byte[] data = null;
        // A null dictionary sends no body, and the second argument to SetDefaultHeaders tells it
        // so.
        if (jsonData != null)
        {
            string json = Json.Serialize(jsonData);
            data = Encoding.UTF8.GetBytes(json);
        }

        HTTP.Request request = new HTTP.Request("POST", GetRequestURL(subpath));
		request.Bytes = data;
        SetDefaultHeaders(request, data != null, true);

        if (headers != null)
        {
            // Extra headers go on after the defaults.
            foreach (KeyValuePair<string, string> entry in headers)
            {
                request.headers.Add(entry.Key, entry.Value);
            }
        }

		Execute (request);
	}

}
