/*
 * Builds and sends PUT requests for subclasses. Unlike BSPostService, the dictionary is always
 * serialized and sent as a UTF-8 JSON body, and the body flag passed to SetDefaultHeaders is fixed
 * to true.
 */
using System.Text;
using System.Collections.Generic;
using MiniJSON;
public class BSPutService : BSBaseService {

    public BSPutService()
	{
	}
	
    protected void ExecuteServiceCall(string subpath, Dictionary<string, object> jsonData, Dictionary<string, string> headers = null)
	{
		string json = Json.Serialize(jsonData);
		byte[] data = Encoding.UTF8.GetBytes(json);
		
		HTTP.Request request = new HTTP.Request("PUT", GetRequestURL(subpath));
		request.Bytes = data;
        SetDefaultHeaders(request, true, true);

        if (headers != null)
        {
            foreach (KeyValuePair<string, string> entry in headers)
            {
                request.headers.Add(entry.Key, entry.Value);
            }
        }

		Execute (request);
	}
}
