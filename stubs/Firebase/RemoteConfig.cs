// Stand-in for Firebase Remote Config (Firebase.RemoteConfig): offline, every fetch fails and no value is ever set, so the game keeps its defaults.
namespace Firebase.RemoteConfig
{
	public enum LastFetchStatus { Success, Failure, Pending }

	public sealed class ConfigInfo
	{
		public LastFetchStatus LastFetchStatus { get; internal set; }
	}

	public struct ConfigValue
	{
		public string StringValue { get { return ""; } }
	}

	public static class FirebaseRemoteConfig
	{
		static readonly ConfigInfo _info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Pending };

		public static ConfigInfo Info { get { return _info; } }

		public static System.Threading.Tasks.Task FetchAsync(System.TimeSpan cacheExpiration)
		{
			_info.LastFetchStatus = LastFetchStatus.Failure;
			return System.Threading.Tasks.Task.CompletedTask;
		}

		public static bool ActivateFetched() { return false; }

		public static ConfigValue GetValue(string key) { return new ConfigValue(); }
	}
}
