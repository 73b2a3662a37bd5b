/*
 * Runs REST calls as coroutines that switch between a background thread and Unity's main thread
 * using the Ninja yields. ExecuteCore first prepares the body in the background. On the main
 * thread it then signs the request, refreshing the token if needed, and builds and sends the
 * UnityWebRequest. A successful reply is deserialized in the background and the callback runs on
 * the main thread. A failure is either ignored (redirects), retried (network errors) or passed to
 * the request's errorHandler or the BACKEND_ERROR event. _pendingRequests tracks in-flight
 * requests for Shutdown and HasPendingWriteRequest.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using CielaSpike;
using System.Text;
using System.Linq;
using System.Collections.Generic;

public class RestClient
{
	private CredentialProvider _credentials;
	private List<UnityWebRequest> _pendingRequests = new List<UnityWebRequest> ();

	/// <summary>
	/// BuildWebRequest increments useCount on each send, so the default of 2 allows at most three
	/// sends. Attempt 1 fails with 1&lt;=2 and retries, attempt 2 fails with 2&lt;=2 and retries,
	/// and attempt 3 stops with 3&gt;2.
	/// </summary>
	public int retryCount { get; set; }

	/// <summary>
	/// Assigned to UnityWebRequest.timeout, which is in seconds.
	/// </summary>
	public int requestTimeout { get; set; }

	public RestClient (CredentialProvider credentials)
	{
		_credentials = credentials;
		this.retryCount = 2;
		this.requestTimeout = 30;
	}

	public void Shutdown ()
	{
		// Each Abort is wrapped so that one exception does not keep the remaining requests from
		// being aborted.
		foreach (UnityWebRequest req in _pendingRequests) {
			try {
				req.Abort ();
			} catch (Exception e) {
				Debug.LogException (e);
			}
		}
	}

	public bool HasPendingWriteRequest ()
	{
		// Walks backwards so that RemoveAt inside the loop does not skip entries; a request whose
		// method cannot be read is logged and dropped.
		for (int i = _pendingRequests.Count - 1; i >= 0; i--) {
			try {
				string method = _pendingRequests [i].method;
				if (method.Equals ("POST") || method.Equals ("PUT") || method.Equals ("DELETE")) {
					return true;
				}
			} catch (Exception e) {
				Debug.LogException (e);
				_pendingRequests.RemoveAt (i);
			}
		}

		return false;
	}

	/// <summary>
	/// Returns at once. The callback runs only on the success branch of ExecuteCore, and never for
	/// redirects, unsigned requests or errors.
	/// </summary>
	public PendingRestRequest Execute<T> (RestRequest req, Action<T> callback, Func<byte[], T> deserializer)
	{
		
		Coroutine coroutine = Backend.instance.StartCoroutineAsync (ExecuteCore (req, callback, deserializer));

		PendingRestRequest pr = new PendingRestRequest ();
		pr.coroutine = coroutine;
		pr.request = req;

		return pr;
	}

	private IEnumerator ExecuteCore<T> (RestRequest req, Action<T> callback, Func<byte[], T> deserializer)
	{
		// PrepareInBackground does work such as JSON serialization or reading file bytes off the
		// main thread; the UnityWebRequest steps then need the main thread.
		yield return Ninja.JumpBack;

		req.PrepareInBackground ();

		yield return Ninja.JumpToUnity;

		yield return Sign (req);

		// If signing could not add authorization, the request is dropped with no callback and no
		// error event.
		if (_credentials != null && !req.IsAuthorized ())
			yield break;

		// The using block disposes the web request when the coroutine ends, whatever branch it
		// ends on.
		using (UnityWebRequest request = req.BuildWebRequest ()) {
			request.timeout = this.requestTimeout;

			if (req.IncludeInPendingList ())
				_pendingRequests.Add (request);

			yield return request.SendWebRequest ();

			var responseCode = request.responseCode;

			if (Utils.DEBUG_MODE) {
				Debug.LogFormat ("Received response {0} from request {1}", responseCode, req.url);
			}

			// A 2xx reply, or any code listed through IgnoreResponseCodes, takes this path, so
			// deserializers must also accept the bodies of those error replies.
			if (responseCode / 100 == 2 || req.acceptedErrorCodes.Contains ((int)responseCode)) {
				OnRequestExecuted (request);

				if (deserializer == null) {
					callback (default(T));
				} else {
					byte[] bytes = request.downloadHandler.data;

					yield return Ninja.JumpBack;
					T result = deserializer (bytes);
					yield return Ninja.JumpToUnity;

					callback (result);
				}
			} else {
				if (responseCode == 302 || responseCode == 303 || responseCode == 307) {
					// IGNORED: it's believed that some internal post request on the 
					// firebase service causes the 307 redirect response which causes
					// the backoff framework to retry, I confess I dont know why this happens
					// but until a better solution is known it is being ignored instead,
					// hoepfully it has no more (that would be important) side effects

					// I have also seen is happening on 303 responses, specially after having
					// the application in background for an extended period of time
				} else if (request.isNetworkError && req.useCount <= retryCount) {
					// Starts a fresh coroutine for the same RestRequest, which reuses its prepared
					// body and headers and builds a new UnityWebRequest.
					Execute<T> (req, callback, deserializer);
				} else if (req.errorHandler == null || !req.errorHandler (request)) {
					// This will only get called if the errorHandler can't handle the code
					Events.Trigger (GameEvent.Type.BACKEND_ERROR, request);

					if (Utils.BACKEND_LOGS) {
						Debug.LogErrorFormat ("{0} {1}", request.method, request.url);
						Debug.LogError ("Response code: " + request.responseCode);
						if (request.error != null)
							Debug.LogError (request.error);
						if (request.downloadHandler.text != null)
							Debug.LogError (request.downloadHandler.text);
					}
				}

				// The failed request leaves the pending list on every failure branch, including
				// the retry.
				OnRequestExecuted (request);
			}
		}
	}

	private void OnRequestExecuted (UnityWebRequest request)
	{
		_pendingRequests.Remove (request);
		Events.Trigger (GameEvent.Type.REST_REQUEST_FINISHED, request);
	}

	private IEnumerator Sign (RestRequest request)
	{
		// A token is refreshed only when the current credentials are invalid, and the coroutine
		// waits for it. If they are still invalid afterwards, the request stays unauthorized.
		if (_credentials != null && !request.IsAuthorized ()) {
			if (!_credentials.IsValid ()) {
				yield return RequestAccessToken ().coroutine;
			}

			if (_credentials.IsValid ()) {
				_credentials.Authorize (request);
			}
		}
	}

	private PendingRestRequest RequestAccessToken ()
	{
		// The refresh is given this client, so the token request runs through the same Execute
		// pipeline.
		return _credentials.RefreshAccessToken (this);
	}


	public abstract class RestRequest
	{
		private string _url;
		private int _useCounter;
		public int[] acceptedErrorCodes = new int[0];
		public Func<UnityWebRequest, bool> errorHandler;
		public Dictionary<string, string> requestHeaders;

		public RestRequest (string url)
		{
			this._url = url;
		}

		public abstract void PrepareInBackground ();

		/// <summary>
		/// Replaces any earlier accepted codes rather than adding to them, and returns this for
		/// chaining.
		/// </summary>
		public RestRequest IgnoreResponseCodes (params int[] codes)
		{
			acceptedErrorCodes = codes;
			return this;
		}

		public UnityWebRequest BuildWebRequest ()
		{
			// This counter is the attempt number that the retry limit in ExecuteCore compares
			// against.
			_useCounter++;
			UnityWebRequest request = Build ();

			if (request.downloadHandler == null)
				request.downloadHandler = new DownloadHandlerBuffer ();

			return request;
		}

		protected abstract UnityWebRequest Build ();

		public virtual bool IsAuthorized ()
		{
			// True once requestHeaders holds an "Authorization" key.
			return requestHeaders != null && requestHeaders.ContainsKey ("Authorization");
		}

		public virtual bool IncludeInPendingList ()
		{
			return true;
		}

		public string url {
			get { return _url; }
		}

		public int useCount {
			get { return _useCounter; }
		}
	}

	public class FormRequest : RestRequest
	{
		protected Dictionary<string, string> _formData;

		public FormRequest (string url, Dictionary<string, string> formData) : base (url)
		{
			_formData = formData;
		}

		#region implemented abstract members of RestRequest
		public override void PrepareInBackground ()
		{
		}

		protected override UnityWebRequest Build ()
		{
			WWWForm form = new WWWForm ();
			foreach (string key in _formData.Keys) {
				// Fields are UTF-8 encoded and the content type is forced to form-urlencoded.
				form.AddField (key, _formData [key], Encoding.UTF8);
			}
			UnityWebRequest req = UnityWebRequest.Post (url, form);
			req.uploadHandler.contentType = "application/x-www-form-urlencoded";
			return req;
		}
		#endregion
	}

	public class MultipartFileUpload : RestRequest
	{
		private Func<byte[]> _reader;
		private byte[] _bytes;

		public MultipartFileUpload (string url, Func<byte[]> reader) : base (url)
		{
			this._reader = reader;
		}

		#region implemented abstract members of restrequest
		public override void PrepareInBackground ()
		{
			// The file is read on the background thread; Build later uses the cached bytes.
			_bytes = _reader ();
		}

		public override bool IncludeInPendingList ()
		{
			// Kept off the pending list, so Shutdown does not abort uploads and
			// HasPendingWriteRequest ignores them.
			return false;
		}

		protected override UnityWebRequest Build ()
		{
			WWWForm form = new WWWForm ();
			form.AddBinaryData ("data", _bytes);
			return UnityWebRequest.Post (url, form);
		}
		#endregion
	}

	public class SimpleRequest : RestRequest
	{
		private string _method;
		private bool _useAuthorization;

		public SimpleRequest (string url, string method, bool useAuthorization = true) : base (url)
		{
			this._method = method;
			this._useAuthorization = useAuthorization;
		}

		public override bool IsAuthorized ()
		{
			// With useAuthorization false the request always counts as authorized, so Sign skips
			// it and it is sent without a token.
			return !_useAuthorization || base.IsAuthorized ();
		}

		public override void PrepareInBackground ()
		{
			// Nothing to do in here
		}

		protected override UnityWebRequest Build ()
		{
			var rq = new UnityWebRequest (url, _method);

			rq.downloadHandler = (DownloadHandler)new DownloadHandlerBuffer ();

			// Every entry in requestHeaders, including the Authorization header, is copied onto
			// the web request.
			if (requestHeaders != null) {
				foreach (var key in requestHeaders.Keys) {
					rq.SetRequestHeader (key, requestHeaders[key]);
				}
			}

			return rq;
		}
	}

	public class JsonRequest : SimpleRequest
	{
		private object _object; // the object that needs to be serialized
		private byte[] _bytes; // the object serialized as a JSON

		public JsonRequest (string url, object obj, string method) : base (url, method)
		{
			this._object = obj;
		}

		private byte[] Serialize (object argument)
		{
			string json = Utils.ToJson (argument);
			return Encoding.UTF8.GetBytes (json);
		}

		public override void PrepareInBackground ()
		{
			// A null object leaves _bytes null, so the request is sent with no body.
			if (_object != null)
				_bytes = Serialize (_object);
		}

		protected override UnityWebRequest Build ()
		{
			UnityWebRequest request = base.Build ();

			if (_bytes != null) {
				UploadHandler handler = new UploadHandlerRaw (_bytes);
				handler.contentType = "application/json";
				request.uploadHandler = handler;
				// override any existing value for the
				// content-type (to make sure it is used)
				request.SetRequestHeader ("content-type", "application/json");
			}

			return request;
		}
	}
}

public class RestException : Exception
{
	public RestException (string message) : base (message)
	{
	}
}
