/*
 * Uploads a file to Amazon S3 using a signed POST policy received as JSON. OnPolicyUpdate stores
 * the policy fields and posts a fixed test payload through PostSaveFile, which builds the form and
 * calls Execute. Execute sends one request at a time and starts two coroutines that race:
 * WaitForRequest handles completion and WaitForTimeout handles the deadline. Whichever finishes
 * first clears running and calls HandleOutcome, which logs the response and reports success or a
 * BSError.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class S3CloudSave : MonoBehaviour
{
		private const bool LOG_REQUESTS = true;

		[HideInInspector]
		public string s3PolicyUrl;
		[HideInInspector]
		public string s3Policy;
		[HideInInspector]
		public string s3AmzCredential;
		[HideInInspector]
		public string s3AmzDate;
		[HideInInspector]
		public string s3AmzSignature;

		public bool destroyWhenFinished;

		/// <summary>
		/// addSecret makes DecorateRequest add the current user's secret as an X-Secret header.
		/// </summary>
		protected bool addSecret;
		protected bool reauthenticateOnSecretError;
		protected bool expectingJSON;

		/// <summary>
		/// running guards Execute against overlapping requests; didTimeOut tells the
		/// request-waiting coroutine that the deadline won the race.
		/// </summary>
		private bool running;
		private bool didTimeOut;
		private bool retriedOnce;

		protected HTTP.Request request;

		public float timeout = 20f;

		private void Awake ()
		{
		}

		private void OnDestroy ()
		{
		}

		private void OnPolicyUpdate (string responseJson)
		{
				Debug.Log ("S3CloudSave - got json from server: " + responseJson);
				Dictionary<string, object> response = MiniJSON.Json.Deserialize (responseJson) as Dictionary<string, object>;

				// A response without S3-Policy clears the URL and posts nothing.
				if (response.ContainsKey ("S3-Policy")) {
						IDictionary<string, object> policy = (IDictionary<string, object>)response ["S3-Policy"];
						s3PolicyUrl = (string)policy ["url"];
						s3Policy = (string)policy ["policy"];
						s3AmzCredential = (string)policy ["x-amz-credential"];
						s3AmzDate = (string)policy ["x-amz-date"];
						s3AmzSignature = (string)policy ["signature"];
						Debug.Log ("S3CloudSave - Got policy response: " + s3PolicyUrl);
						PostSaveFile (Encoding.UTF8.GetBytes ("This is a lame test"));
				} else {
						Debug.Log ("S3CloudSave - Got response with no S3-Policy: " + responseJson);
						s3PolicyUrl = null;
				}
		}

		public void PostSaveFile (byte[] gameSaveData)
		{
				WWWForm form = new WWWForm ();
				// The form fields carry the stored policy values, so OnPolicyUpdate must fill them
				// before this runs; the data goes in as the file field.
				form.AddField ("Content-Type", "application/octet-stream");
				form.AddField ("X-Amz-Algorithm", "AWS4-HMAC-SHA256");
				form.AddField ("X-Amz-Date", s3AmzDate);
				form.AddField ("X-Amz-Credential", s3AmzCredential);
				form.AddField ("Policy", s3Policy);
				form.AddField ("X-Amz-Signature", s3AmzSignature);
				form.AddBinaryData ("file", gameSaveData);

				HTTP.Request uploadRequest = new HTTP.Request (s3PolicyUrl, form);
				uploadRequest.useCache = false;
				uploadRequest.headers.Set ("Accept", "*/*");
				uploadRequest.headers.Set ("Content-Type", form.headers ["Content-Type"]);
				// Content-Length comes from the request's Bytes, the same body that DumpRequest
				// prints.
				uploadRequest.headers.Set ("Content-Length", uploadRequest.Bytes.Length.ToString ());
				Execute (uploadRequest);
		}

		public void Execute (HTTP.Request request)
		{
				// A second call while a request is in flight is logged and dropped, not queued.
				if (running) {
						Debug.LogError ("Service is already running.");
						return;
				}

				running = true;
				// Both race flags are reset for each request so the coroutines start fresh.
				didTimeOut = false;
				retriedOnce = false;

				this.request = request;
				// Headers are added before the dump and the send, so the log shows what actually
				// goes out.
				DecorateRequest (this.request);
				DumpRequest ();
				this.request.Send ();

				Debug.LogError ("S3CloudSave - Sent request, now wait for request or timeout...");
				StartCoroutine (WaitForRequest ());
				StartCoroutine (WaitForTimeout ());
		}

		public void Cancel ()
		{
				if (!running) {
						return;
				}
				running = false;
				if (destroyWhenFinished) {
						Destroy (this);
				}
		}

		public bool IsRunning ()
		{
				return running;
		}

		public float progress {
				get {
						return request.Progress;
				}
		}

		private IEnumerator WaitForTimeout ()
		{
				float timeoutTime = Time.realtimeSinceStartup + timeout;

				// Polls each frame. The loop also ends when the request finishes or running is
				// cleared; in those cases this coroutine reports no outcome.
				while (running && !didTimeOut && !request.isDone) {
						didTimeOut = Time.realtimeSinceStartup >= timeoutTime;
						if (!didTimeOut) {
								yield return null;
						}
				}

				if (didTimeOut) {
						Debug.LogError ("S3CloudSave - request timed out");
						running = false;
						HandleOutcome (new BSError (BSError.ErrorType.Connection, "Request timed out"));
				}
		}

		private IEnumerator WaitForRequest ()
		{
				// This loop does not check running, so after Cancel it still waits for the request
				// and then reports its outcome.
				while (!didTimeOut && !request.isDone) {
						yield return null;
				}

				if (!didTimeOut) {
						Debug.LogError ("S3CloudSave - request DID NOT time out, status code: " + (request.response != null ? request.response.status.ToString () : "none"));
						running = false;
						HandleOutcome (GetRequestError ());
				}
		}

		private void HandleOutcome (BSError error)
		{
				if (request.response != null && request.response.Bytes != null) {
						string headerText = string.Empty;
						foreach (string key in request.response.headers.Keys) {
								foreach (string value in request.response.headers.GetAll (key)) {
										headerText += string.Format ("{0}: {1}\n", key, value);
								}
						}
						Debug.LogError ("[S3CloudSave Response] \n" + headerText + "\n" + Encoding.UTF8.GetString (request.response.Bytes));
				}

				if (error != null) {
						Debug.LogError ("s3 cloud save Error.");
						OnFailed (error);
				} else {
						Debug.LogError ("s3 cloud save NO Error.");
						// Reached only when GetRequestError found no exception, found a response,
						// and saw a status under 400.
						OnData (request.response.Bytes);
				}

				// With destroyWhenFinished set, the component removes itself after each outcome,
				// so it serves a single request.
				if (destroyWhenFinished) {
						Destroy (this);
				}
		}

		protected void OnData (byte[] data)
		{
				Debug.LogError ("S3CloudSave - OnData");
		}

		protected void OnFailed (BSError error)
		{
				Debug.LogError ("S3CloudSave - OnFailed: " + error.Message);
		}

		private void DecorateRequest (HTTP.Request request)
		{
				if (addSecret) {
						request.headers.Set ("X-Secret", BSUserManager.Instance.CurrentUserSecret);
				}
				request.headers.Set ("X-Client-Version", TelmeTra.TelmeTraPlatform.getAppVersion ());
		}

		private BSError GetRequestError ()
		{
				if (request.exception != null) {
						Debug.LogError ("S3CloudSave - GetRequestError(): request.exception != null, " + request.exception + ", requestUrl: " + request.uri);
						return new BSError (BSError.ErrorType.Connection, request.exception.Message);
				}

				if (request.response == null) {
						Debug.LogError ("S3CloudSave - GetRequestError(): request.response == null, requestUrl: " + request.uri);
						return new BSError (BSError.ErrorType.Unknown, "An unknown error has occurred.");
				}

				int status = request.response.status;
				string errorHeader = request.response.headers.Get ("X-Error");
				string message = string.IsNullOrEmpty (errorHeader) ? "An unknown error has occurred, requestUrl: " + request.uri : errorHeader;

				// 4xx becomes an Application error and 500 and up becomes Unknown; both carry the
				// X-Error header text if present. For example, 403 with X-Error "Denied" gives
				// Application, 403, "Denied".
				if (status >= 400 && status < 500) {
						Debug.LogError ("S3CloudSave - GetReqestError(): " + status + " status code: " + message + ", requestUrl: " + request.uri);
						return new BSError (BSError.ErrorType.Application, status, message);
				}

				if (status >= 500) {
						Debug.LogError ("S3CloudSave - GetReqestError(): " + status + " status code: " + message + ", requestUrl: " + request.uri);
						return new BSError (BSError.ErrorType.Unknown, status, message);
				}

				// Any other status, such as 200 or 204, counts as success.
				return null;
		}

		private void DumpRequest ()
		{
				string dump = string.Format ("[S3CloudSave]\n{0} {1}\n", request.method, request.uri.PathAndQuery);

				foreach (string key in request.headers.Keys) {
						// The secret header's value is masked in the log.
						string value = key == "X-Secret" ? "<redacted>" : request.headers.Get (key);
						dump = dump + key + ": " + value + "\n";
				}

				dump += "\n";
				if (request.Bytes != null) {
						dump += Encoding.UTF8.GetString (request.Bytes);
				}

				Debug.LogError (dump);
		}
}
