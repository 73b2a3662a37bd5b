// Stand-in for Firebase Analytics (Firebase.Analytics): events are accepted and dropped.
namespace Firebase.Analytics
{
	public class Parameter
	{
		public Parameter(string parameterName, string parameterValue) { }
		public Parameter(string parameterName, long parameterValue) { }
	}

	public sealed class FirebaseAnalytics
	{
		public static string EventLogin { get { return "login"; } }

		public static void LogEvent(string name) { }
		public static void LogEvent(string name, params Parameter[] parameters) { }
	}
}
