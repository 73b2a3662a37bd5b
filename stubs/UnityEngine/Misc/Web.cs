// Stand-in for the Unity engine (UnityEngine, UnityEngine.Networking): WWW, WWWForm (real form encoding) and UnityWebRequest. No network: every request completes at once with a connection error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<string> m_Names = new List<string>();
		readonly List<byte[]> m_Data = new List<byte[]>();
		readonly List<string> m_FileNames = new List<string>();
		readonly List<string> m_Types = new List<string>();
		readonly byte[] m_Boundary = Encoding.ASCII.GetBytes(Guid.NewGuid().ToString("N").Substring(0, 20));
		bool m_ContainsFiles;

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }

		public void AddField(string fieldName, string value, Encoding e)
		{
			m_Names.Add(fieldName);
			m_Data.Add((e ?? Encoding.UTF8).GetBytes(value ?? ""));
			m_FileNames.Add(null);
			m_Types.Add("text/plain; charset=\"" + (e ?? Encoding.UTF8).WebName + "\"");
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_ContainsFiles = true;
			m_Names.Add(fieldName);
			m_Data.Add(contents ?? new byte[0]);
			m_FileNames.Add(fileName ?? fieldName + ".dat");
			m_Types.Add(mimeType ?? "application/octet-stream");
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = m_ContainsFiles ? "multipart/form-data; boundary=\"" + Encoding.ASCII.GetString(m_Boundary) + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		// URL-encoded pairs, or multipart/form-data once binary data was added.
		public byte[] data
		{
			get
			{
				MemoryStream s = new MemoryStream();
				if (!m_ContainsFiles)
				{
					for (int i = 0; i < m_Names.Count; i++)
					{
						if (i > 0) s.WriteByte((byte)'&');
						Write(s, Uri.EscapeDataString(m_Names[i]) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(m_Data[i])));
					}
					return s.ToArray();
				}
				string b = Encoding.ASCII.GetString(m_Boundary);
				for (int i = 0; i < m_Names.Count; i++)
				{
					Write(s, "--" + b + "\r\nContent-Type: " + m_Types[i] + "\r\nContent-disposition: form-data; name=\"" + m_Names[i] + "\"");
					if (m_FileNames[i] != null) Write(s, "; filename=\"" + m_FileNames[i] + "\"");
					Write(s, "\r\n\r\n");
					s.Write(m_Data[i], 0, m_Data[i].Length);
					Write(s, "\r\n");
				}
				Write(s, "--" + b + "--\r\n");
				return s.ToArray();
			}
		}

		static void Write(Stream s, string text)
		{
			byte[] b = Encoding.UTF8.GetBytes(text);
			s.Write(b, 0, b.Length);
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		public WWW(string url) { this.url = url; }
		/// <summary>
		/// The form, post data and headers passed to these constructors are ignored and no request
		/// is made; in Unity, a WWW built with a form or post data sends a POST with that body.
		/// </summary>
		public WWW(string url, WWWForm form) { this.url = url; }
		public WWW(string url, byte[] postData) { this.url = url; }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) { this.url = url; }

		public string url { get; private set; }
		/// <summary>
		/// These fixed values make every WWW finish at once with a connection error, empty text, an
		/// empty body and no downloaded bytes; in Unity they report the real progress and result of
		/// the download.
		/// </summary>
		public override bool keepWaiting { get { return false; } }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public float uploadProgress { get { return 1f; } }
		public string error { get { return "Cannot connect to destination host"; } }
		public string text { get { return ""; } }
		public byte[] bytes { get { return new byte[0]; } }
		public int bytesDownloaded { get { return 0; } }
		public Texture2D texture { get { return null; } }
		public Dictionary<string, string> responseHeaders { get { return new Dictionary<string, string>(); } }
		/// <summary>
		/// This does nothing in this stub; in Unity it aborts a download that is still running and
		/// frees the request.
		/// </summary>
		public void Dispose() { }

		/// <summary>
		/// Uri.EscapeDataString writes a space as %20, while Unity's EscapeURL writes it as a plus
		/// sign, so escaped strings can differ from Unity's.
		/// </summary>
		public static string EscapeURL(string s) { return s == null ? null : Uri.EscapeDataString(s); }
		public static string UnEscapeURL(string s) { return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' ')); }
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		internal byte[] m_Data = new byte[0];

		public bool isDone { get; internal set; }
		public byte[] data { get { return GetData(); } }
		public string text { get { return GetText(); } }
		protected virtual byte[] GetData() { return m_Data; }
		protected virtual string GetText() { byte[] d = GetData(); return d != null ? Encoding.UTF8.GetString(d) : null; }
		public virtual void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
		public DownloadHandlerBuffer() { }
		public static string GetContent(UnityWebRequest www) { return www.downloadHandler != null ? www.downloadHandler.text : null; }
	}

	public class UploadHandler : IDisposable
	{
		internal byte[] m_Data = new byte[0];

		public byte[] data { get { return m_Data; } }
		public string contentType { get; set; }
		/// <summary>
		/// This is always 1 in this stub; in Unity it reports how much of the upload has been sent.
		/// </summary>
		public float progress { get { return 1f; } }
		public virtual void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { m_Data = data ?? new byte[0]; }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbHEAD = "HEAD";
		public const string kHttpVerbPOST = "POST";
		public const string kHttpVerbPUT = "PUT";
		public const string kHttpVerbCREATE = "CREATE";
		public const string kHttpVerbDELETE = "DELETE";

		const string NoConnection = "Cannot connect to destination host";
		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		bool m_Sent;

		public UnityWebRequest() : this(null, kHttpVerbGET) { }
		public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
			disposeDownloadHandlerOnDispose = true;
			disposeUploadHandlerOnDispose = true;
		}

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
		{
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public string url { get; set; }
		public Uri uri { get { return url != null ? new Uri(url) : null; } set { url = value != null ? value.ToString() : null; } }
		public string method { get; set; }
		public int timeout { get; set; }
		public int redirectLimit { get; set; } = 32;
		public bool chunkedTransfer { get; set; }
		public bool useHttpContinue { get; set; } = true;
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public bool disposeDownloadHandlerOnDispose { get; set; }
		public bool disposeUploadHandlerOnDispose { get; set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get { return responseCode >= 400; } }
		public bool isModifiable { get { return !m_Sent; } }
		public long responseCode { get; private set; }
		public float downloadProgress { get { return isDone ? 1f : 0f; } }
		public float uploadProgress { get { return isDone ? 1f : 0f; } }
		public ulong downloadedBytes { get { return 0; } }
		public ulong uploadedBytes { get { return 0; } }

		public void SetRequestHeader(string name, string value)
		{
			if (m_Sent) throw new InvalidOperationException("UnityWebRequest has already been sent and its request headers cannot be altered");
			if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
			m_Headers[name] = value;
		}

		public string GetRequestHeader(string name)
		{
			string v;
			return m_Headers.TryGetValue(name, out v) ? v : null;
		}

		public string GetResponseHeader(string name) { return null; }
		public Dictionary<string, string> GetResponseHeaders() { return null; }

		// Completes at once: there is no network, so the result is always a connection error.
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (m_Sent) throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again");
			m_Sent = true;
			Fail(NoConnection);
			UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation { webRequest = this };
			op.SetDone();
			return op;
		}

		public void Abort()
		{
			if (isDone) return;
			m_Sent = true;
			Fail("Request aborted");
		}

		void Fail(string message)
		{
			error = message;
			isNetworkError = true;
			responseCode = 0;
			isDone = true;
			if (downloadHandler != null) { downloadHandler.m_Data = new byte[0]; downloadHandler.isDone = true; }
		}

		/// <summary>
		/// Only the handlers are disposed here; in Unity, Dispose also aborts a request that is
		/// still in flight and frees the native request.
		/// </summary>
		public void Dispose()
		{
			if (disposeDownloadHandlerOnDispose && downloadHandler != null) downloadHandler.Dispose();
			if (disposeUploadHandlerOnDispose && uploadHandler != null) uploadHandler.Dispose();
		}

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
		public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, kHttpVerbHEAD); }
		public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, kHttpVerbDELETE); }

		public static UnityWebRequest Put(string uri, byte[] bodyData)
		{
			return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
		}

		public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData ?? "")); }

		public static UnityWebRequest Post(string uri, string postData)
		{
			UploadHandlerRaw up = new UploadHandlerRaw(Encoding.UTF8.GetBytes(EscapeURL(postData) ?? "")) { contentType = "application/x-www-form-urlencoded" };
			return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), up);
		}

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			UploadHandlerRaw up = null;
			if (formData != null)
			{
				byte[] body = formData.data;
				up = new UploadHandlerRaw(body.Length > 0 ? body : null) { contentType = formData.headers["Content-Type"] };
			}
			UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), up);
			return r;
		}

		public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
		{
			WWWForm form = new WWWForm();
			if (formFields != null) foreach (KeyValuePair<string, string> p in formFields) form.AddField(p.Key, p.Value);
			return Post(uri, form);
		}

		public static string EscapeURL(string s) { return WWW.EscapeURL(s); }
		public static string UnEscapeURL(string s) { return WWW.UnEscapeURL(s); }
	}
}
