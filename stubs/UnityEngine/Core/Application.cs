// Stand-in for the Unity engine (UnityEngine.Application and its enums): a headless Linux player, offline.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Fixed at LinuxPlayer; Unity returns the platform the player actually runs on.
	/// </summary>
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
		French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
		Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian,
		Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public sealed class Application
	{
		Application() { }

		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;
		internal static bool HasLogListeners { get { return logMessageReceived != null || logMessageReceivedThreaded != null; } }
		internal static void Raise(string condition, string stackTrace, LogType type) { Fire(logMessageReceived, condition, stackTrace, type); }
		internal static void RaiseThreaded(string condition, string stackTrace, LogType type) { Fire(logMessageReceivedThreaded, condition, stackTrace, type); }
		static void Fire(LogCallback handler, string condition, string stackTrace, LogType type)
		{
			if (handler == null) return;
			try { handler(condition, stackTrace, type); }
			catch (Exception e) { Console.Error.WriteLine("[Exception] in log handler: " + e); }
		}

		public static string persistentDataPath { get { return Engine.s_PersistentDataPath; } }
		public static string dataPath { get { return Engine.s_DataPath; } }
		public static string temporaryCachePath { get { return Path.Combine(Engine.s_PersistentDataPath, "cache"); } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return false; } }
		public static string version { get { return Engine.AppVersion; } }
		public static string identifier { get { return Engine.AppIdentifier; } }
		public static string productName { get { return Engine.ProductName; } }
		/// <summary>
		/// Always NotReachable; Unity reports the device's real network state.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }

		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo c = CultureInfo.CurrentUICulture;
				if (c.TwoLetterISOLanguageName == "zh")
					return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
				string english = c.IsNeutralCulture || c.Parent == null ? c.EnglishName : c.Parent.EnglishName;
				SystemLanguage lang;
				return Enum.TryParse(english.Split(' ')[0], out lang) ? lang : SystemLanguage.Unknown;
			}
		}

		/// <summary>
		/// Only logs the URL; Unity opens it with the system's default handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		/// <summary>
		/// Engine.Quit sends quit messages and sets a flag but stops no frames, unlike a Unity
		/// player, which closes.
		/// </summary>
		public static void Quit() { Engine.Quit(); }
	}
}
