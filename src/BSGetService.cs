/*
 * Builds a GET request from a service subpath and optional query parameters and starts it; shorter
 * overloads default to no parameters and JSON.
 */
using System.Collections.Generic;

public abstract class BSGetService : BSBaseService
{
    protected BSGetService()
    {
    }
    
    protected void ExecuteServiceCall(string subpath)
    {
        ExecuteServiceCall(subpath, null, true);
    }
    
    protected void ExecuteServiceCall(string subpath, Dictionary<string, string> parameters)
    {
        ExecuteServiceCall(subpath, parameters, true);
    }

    /// <summary>
    /// jsonResponse only sets Accept; body validation depends on expectingJSON.
    /// </summary>
    protected void ExecuteServiceCall(string subpath, Dictionary<string, string> parameters, bool jsonResponse)
    {
        HTTP.Request request = new HTTP.Request("GET", GetRequestURL(subpath, parameters));

        SetDefaultHeaders(request, false, jsonResponse);
        Execute(request);
    }
}
