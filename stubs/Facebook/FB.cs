// Stand-in for the Facebook SDK (Facebook.Unity): initializes, but nobody is ever logged in; logins come back cancelled and Graph/app-request calls come back with an "offline" error.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST }

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult { }
	public interface IAppRequestResult : IResult { }

	public interface IGraphResult : IResult
	{
		Texture2D Texture { get; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get { return null; } }

		public string UserId { get; private set; }
	}

	public sealed class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return false; } }
		public static string AppId { get { return ""; } }

		/// <summary>
		/// Sets IsInitialized and calls onInitComplete at once, before returning, and ignores
		/// onHideUnity. The real SDK finishes initializing asynchronously and calls onHideUnity
		/// when its dialogs cover or uncover the game.
		/// </summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp() { }

		public static void LogOut() { }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			if (callback != null)
				callback(Result.CancelledLogin);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			if (callback != null)
				callback(Result.CancelledLogin);
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			if (callback != null)
				callback(Result.OfflineError);
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			if (callback != null)
				callback(Result.OfflineError);
		}

		class Result : ILoginResult, IGraphResult, IAppRequestResult
		{
			public static readonly Result CancelledLogin = new Result { Cancelled = true };
			public static readonly Result OfflineError = new Result { Error = "offline" };

			public string Error { get; private set; }
			public string RawResult { get { return null; } }
			public bool Cancelled { get; private set; }
			public Texture2D Texture { get { return null; } }
		}
	}
}
