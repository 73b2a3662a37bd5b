// Stand-in for the Appodeal ads SDK (AppodealAds.Unity): no ad ever loads, so nothing can be shown and no reward is granted; settings are accepted.
namespace AppodealAds.Unity.Common
{
	public interface IRewardedVideoAdListener
	{
		void onRewardedVideoLoaded(bool precache);
		void onRewardedVideoFailedToLoad();
		void onRewardedVideoShown();
		void onRewardedVideoFinished(double amount, string name);
		void onRewardedVideoClosed(bool finished);
		void onRewardedVideoExpired();
	}
}

namespace AppodealAds.Unity.Api
{
	using AppodealAds.Unity.Common;

	public class Appodeal
	{
		public const int REWARDED_VIDEO = 128;

		public static void initialize(string appKey, int adTypes, bool hasConsent) { }
		public static void setTesting(bool test) { }
		public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) { }
		public static void disableNetwork(string network) { }
		public static void disableLocationPermissionCheck() { }
		public static void disableWriteExternalStoragePermissionCheck() { }
		public static void showTestScreen() { }

		public static bool isLoaded(int adTypes) { return false; }
		public static bool canShow(int adTypes) { return false; }
		public static bool show(int adTypes, string placement) { return false; }
	}
}
