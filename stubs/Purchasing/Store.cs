// Stand-in for the Unity channel store login (UnityEngine.Store): offline, every login fails.
namespace UnityEngine.Store
{
	public interface ILoginListener
	{
		void OnInitialized();
		void OnInitializeFailed(string message);
		void OnLogin(UserInfo userInfo);
		void OnLoginFailed(string message);
	}

	public class UserInfo
	{
		public string channel { get; internal set; }
		public string userId { get; internal set; }
	}

	public class StoreService
	{
		public static void Login(ILoginListener listener) { listener.OnLoginFailed("Store service unavailable (offline)"); }
	}
}
