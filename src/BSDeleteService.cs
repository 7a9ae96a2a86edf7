/// <summary>
/// Builds a DELETE request for a service subpath, sets no-cache and Accept headers with no
/// Content-Type, and hands it to Execute.
/// </summary>
public abstract class BSDeleteService : BSBaseService
{
    protected BSDeleteService()
    {
    }
    
    protected void ExecuteServiceCall(string subpath)
    {
        ExecuteServiceCall(subpath, true);
    }
    
    protected void ExecuteServiceCall(string subpath, bool jsonResponse)
    {
        HTTP.Request request = new HTTP.Request("DELETE", GetRequestURL(subpath));

        SetDefaultHeaders(request, false, jsonResponse);
        Execute(request);
    }
}
