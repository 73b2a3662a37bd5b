// Stand-in for GameAnalytics (GameAnalyticsSDK): events are accepted and dropped.
namespace GameAnalyticsSDK
{
	/// <summary>
	/// GameAnalytics' own enum also has Start and Fail; only Complete exists here.
	/// </summary>
	public enum GAProgressionStatus { Complete }
	public enum GAResourceFlowType { Source, Sink }

	public static class GameAnalytics
	{
		public static void NewDesignEvent(string eventName) { }
		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02) { }
		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId) { }
		public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType) { }
		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature) { }
	}
}
