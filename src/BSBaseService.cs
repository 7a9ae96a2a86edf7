using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MiniJSON;
using UnityEngine;

public abstract class BSBaseService : MonoBehaviour
{
    public bool destroyWhenFinished = false;

    public delegate void NetworkFailureResponse(bool tryAgain);

    public delegate void NetworkFailureOccurred(BSBaseService service, BSError error, NetworkFailureResponse responseCallback);
    public static NetworkFailureOccurred OnNetworkFailureOccurred = null;

    public static readonly string SERVICE_HOST = Environment.GetEnvironmentVariable("GAME_SERVICE_HOST") ?? "service.example";

    public const int SERVICE_PORT = 80;

    public static string SERVICE_APPNAME()
    {
        return TelmeTra.TelmeTraPlatform.getAppID();
    }

    public const string SERVICE_SUBPATH = "";

    protected BSBaseService()
    {
    }

    private const bool LOG_REQUESTS = false;

    /// <summary>
    /// A value in seconds after which the service will timeout if a response takes too long.
    /// </summary>
    public float timeout = 20.0f;

    protected bool addSecret = false;
    protected bool reauthenticateOnSecretError = false;
    protected bool expectingJSON = false;

    private bool running = false;
    private bool didTimeOut = false;
    private bool retriedOnce = false;

    protected HTTP.Request request;

    private FLU.RequestFactory requestFactory;

    /// <summary>
    /// Whether the app considers itself to have a network available.
    /// This may become false if the app timesout when sending a request.
    /// If the app considers the network unavailable, other applications may 
    /// want to avoid sending network requests to improve performance.
    /// </summary>
    [HideInInspector]
    public static bool networkAvailable;

    public void Awake()
    {
        Configure();

        DontDestroyOnLoad (this);
    }

    protected virtual void Configure()
    {
    }

    public void Execute(HTTP.Request request)
    {
        if (running)
        {
            Debug.LogError(name + ": Service is already running.");
            return;
        }

        running = true;
        didTimeOut = false;
        retriedOnce = false;
        this.request = request;

        DecorateRequest(this.request);

        this.request.Send();

        StartCoroutine(WaitForRequest());
        StartCoroutine(WaitForTimeout());
    }

    public void Cancel()
    {
        if (running)
        {
            running = false;
            StopAllCoroutines();

            if (destroyWhenFinished)
            {
                Destroy(this);
            }
        }
    }

    public bool IsRunning()
    {
        return running;
    }

    /// <summary>
    /// Gets the service progress (between 0 and 1) if it is running.
    /// </summary>
    public float progress
    {
        get
        {
            return request.Progress;
        }
    }

    // Private methods

    IEnumerator WaitForTimeout()
    {
        float timeoutTime = Time.realtimeSinceStartup + timeout;

        while (running && !didTimeOut && !request.isDone)
        {
            didTimeOut = (Time.realtimeSinceStartup >= timeoutTime);

            if (!didTimeOut)
                yield return null;
        }

        if (didTimeOut)
        {
            networkAvailable = false;
            running = false;

            BSError err = new BSError(BSError.ErrorType.Connection, "Request timed out");
            HandleOutcome(err);
        }
    }

    IEnumerator WaitForRequest()
    {
        while (!didTimeOut && !request.isDone)
        {
            yield return null;
        }

        if (!didTimeOut)
        {
            networkAvailable = true;
            running = false;

            BSError error = GetRequestError();
            HandleOutcome(error);
        }
    }

    void HandleOutcome(BSError error)
    {
        // Attempt a retry for certain failures
        if (error != null && (AttemptRetry(error)))
        {
            return;
        }

        // Attempt a retry for certain failures
        if (error != null && (AttemptNetworkRetry(error)))
        {
            return;
        }

        // Notify the service that the request has finished (or failed)
        if (error != null)
        {
            OnFailed(error);
        }
        else
        {
            OnData(request.response.Bytes);
        }

        if (destroyWhenFinished)
        {
            Destroy(this);
        }
    }

    protected virtual void OnData(byte[] data)
    {
    }

    protected virtual void OnFailed(BSError error)
    {
    }

    bool AttemptRetry(BSError error)
    {
        if (!reauthenticateOnSecretError)
        {
            return false;
        }

        if (retriedOnce)
        {
            return false;
        }

        if (ErrorIsLoggedInError(error))
        {
            StartCoroutine(DoReauthentication(error));
            return true;
        }

        return false;
    }

    bool ErrorIsLoggedInError(BSError error)
    {
        return (error.ErrorCode == (int)HTTP.Status.Code.Unauthorized ||
            error.ErrorCode == (int)HTTP.Status.Code.Forbidden);
    }

    IEnumerator DoReauthentication(BSError originalError)
    {
        running = true;
        yield return null;

        // Subscribe to updates from user manager.
        bool receivedResponse = false;
        bool wasSuccessful = false;
        BSUserManager.CurrentUserUpdated delegateMethod = (bool loggedIn, BSUser user, bool isRefresh) =>
        {
            const bool DESIRED_LOGGED_IN_STATE = true;
            receivedResponse = true;
            wasSuccessful = (loggedIn == DESIRED_LOGGED_IN_STATE);
        };
        BSUserManager.OnCurrentUserUpdated += delegateMethod;

        Debug.Log("DoReauthentication on service: " + this.name);

        // Attempt login
        BSUserManager.Instance.DoCachedLogin(true);

        // wait
        while (!receivedResponse)
        {
            yield return null;
        }

        // Unsubscribe from updates from user manager.
        BSUserManager.OnCurrentUserUpdated -= delegateMethod;

        // Handle outcome. Do not tell the service if reauth was successful.
        // If it was, we just quietly reconnect the originally failed request
        // If the retry feels slow, it may be best to tell the service it's
        // restarting and clear the error panel and spinner.
        if (wasSuccessful)
        {
            yield return null;
            running = false;
            Execute(request);
            retriedOnce = true;
        }
        else
        {
            OnFailed(originalError);

            if (destroyWhenFinished)
            {
                Destroy(this);
            }
        }
    }

    bool AttemptNetworkRetry(BSError error)
    {
        // Only try a network retry if the error is that there was a connection error.
        if (error.Type != BSError.ErrorType.Connection)
        {
            return false;
        }

        // Only try a network retry if there is a callback registered that handles it.
        if (OnNetworkFailureOccurred == null)
        {
            return false;
        }

        // Attempt the retry handling.
        StartCoroutine(DoNetworkRetryHandling(error));

        // This failure will be redirected to the retry logic.
        return true;
    }

    IEnumerator DoNetworkRetryHandling(BSError originalError)
    {
        running = true;
        yield return null;

        // Subscribe to the retry/failure response from the application
        bool receivedResponse = false;
        bool shouldRetry = false;

        OnNetworkFailureOccurred(this, originalError, (tryAgain) =>
        {
            receivedResponse = true;
            shouldRetry = tryAgain;
        });

        // wait
        while (!receivedResponse)
        {
            yield return null;
        }

        // if we're to retry, retry once
        if (shouldRetry)
        {
            yield return null;
            running = false;
            Execute(request);
        }
        else
        {
            OnFailed(originalError);

            if (destroyWhenFinished)
            {
                Destroy(this);
            }
        }
    }

    BSError GetRequestError()
    {
        // Check for connection errors
        // These generally present as an exception while sending the request

        if (request.exception != null)
        {
            Debug.LogError("GetRequestError(): request.exception != null, " + request.exception + ", requestUrl: " + request.uri);
            return new BSError(BSError.ErrorType.Connection, request.exception.Message);
        }

        if (request.response == null)
        {
            Debug.LogError("GetRequestError(): request.response == null, requestUrl: " + request.uri);
            return new BSError(BSError.ErrorType.Unknown, "An unknown error has occurred.");
        }


        // Check the HTTP status code for error messages

        if (expectingJSON && !ResponseIsJSON(request.response))
        {
            Debug.LogError("GetRequestError(): expecting json, didn't get json. requestUrl: " + request.uri);
            return new BSError(BSError.ErrorType.Connection, "Failed to connect to server");
        }
        
        int statusCode = request.response.status;


        // Try to get an error description if one is provided

        string errorString = request.response.headers.Get("X-Error");

        string errorDescription = 
            (!String.IsNullOrEmpty(errorString)) ? 
            errorString :
            "An unknown error has occurred, requestUrl: " + request.uri;


        // Build an error out of the status and text

        if (statusCode >= 400 && statusCode < 500)
        {
            // error range for application/user error
            Debug.LogError("GetReqestError(): " + statusCode + " status code: " + errorDescription + ", requestUrl: " + request.uri);
            return new BSError(BSError.ErrorType.Application, statusCode, errorDescription);
        }
        else if (statusCode >= 500)
        {
            // error range for server error
            Debug.LogError("GetReqestError(): " + statusCode + " status code: " + errorDescription + ", requestUrl: " + request.uri);
            return new BSError(BSError.ErrorType.Unknown, statusCode, errorDescription);
        }

        // No error
        return null;
    }

    bool ResponseIsJSON(HTTP.Response response)
    {
        // Check JSON
        string contentType = response.headers.Get("Content-Type");
        if (contentType == null || !string.Equals(contentType.Split(';')[0].Trim(), "application/json", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }
            
        if (response.Bytes == null) {
            Debug.LogError ("ResponseIsJSON(): response.bytes is null ");
            return false;
        }

        string responseBody = response.Text;

        if (string.IsNullOrEmpty(responseBody))
        {
            Debug.Log("ResponseIsJSON(): responseBody is null");
            return false;
        }

        responseBody = responseBody.Trim();

        
        if (responseBody.Length < 2)
        {
            Debug.Log("ResponseIsJSON(): responseBody length too short");
            return false;
        }
    
        if ( ! (responseBody[0] == '{' || responseBody[0] == '[') )
        {
        	Debug.Log("ResponseIsJSON(): responseBody doesn't start with [ or {");
        	return false;
        }
        
        char expectedEndChar = (responseBody[0] == '{') ? '}' : ']';
        
        if ( responseBody[responseBody.Length - 1] != expectedEndChar )
        {
            Debug.Log("ResponseIsJSON(): responseBody doesn't end with [ or {");
            return false;            
        }
        
        
        return true;
    }
    
        
    void CheckRequestFactory()
    {
        if (requestFactory != null)
        {
            return;
        }
        
        requestFactory = new FLU.RequestFactory(SERVICE_HOST, SERVICE_PORT);
    }

    void DecorateRequest(HTTP.Request request)
    {
        if (addSecret)
        {
            request.headers.Set("X-Secret", BSUserManager.Instance.CurrentUserSecret);
        }
        
        request.headers.Set("X-Client-Version", TelmeTra.TelmeTraPlatform.getAppVersion());
    }
    
    protected string GetRequestURL(string subpath)
    {
        return GetRequestURL(subpath, null);
    }
    
    protected string GetRequestURL(string subpath, Dictionary<string, string> parameters)
    {
        CheckRequestFactory();

        if (parameters == null)
        {
            parameters = new Dictionary<string, string>();    
        }
        
        return requestFactory.BuildRequest("/" + SERVICE_APPNAME() + subpath, parameters);
    }

    protected string EscapeURIPathComponent(string component)
    {
        return WWW.EscapeURL(component, Encoding.UTF8);
    }

    protected void SetDefaultHeaders(HTTP.Request request, bool hasBody, bool isJson)
    {
        request.useCache = false;

        request.headers.Set("Accept", isJson ? "application/json" : "*/*");

        // Only set Content-Type for POST and PUT requests that have a body
        if (hasBody && isJson)
        {
            request.headers.Set("Content-Type", "application/json");
        }
    }

    void DumpRequest()
    {
        string requestDebug = "[BS Request] \n";
        requestDebug += string.Format("{0} {1}\n", request.method, request.uri.PathAndQuery);
        
        List<string> keys = request.headers.Keys;
        foreach (string key in keys)
        {
            requestDebug += key + ": ";

            bool isSensitive = key.IndexOf("Secret", StringComparison.OrdinalIgnoreCase) >= 0 ||
                key.IndexOf("Password", StringComparison.OrdinalIgnoreCase) >= 0;

            foreach (string value in request.headers.GetAll(key))
            {
                requestDebug += (isSensitive ? "***" : value) + "    ";
            }

            requestDebug += "\n";
        }

        
        requestDebug += "\n";
        
        if (request.Bytes != null)
        {
            string str = System.Text.Encoding.UTF8.GetString(request.Bytes);
            requestDebug += str;
        }
        
        Debug.LogError(requestDebug);
    }
}
