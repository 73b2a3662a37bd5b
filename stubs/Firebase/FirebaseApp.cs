// Stand-in for the Firebase core (Firebase): dependencies report Available, so the game takes its normal path into the offline Analytics, Messaging and RemoteConfig stand-ins.
namespace Firebase
{
	public enum DependencyStatus { Available }

	public sealed class FirebaseApp
	{
		public static DependencyStatus CheckDependencies() { return DependencyStatus.Available; }

		public static System.Threading.Tasks.Task<DependencyStatus> CheckAndFixDependenciesAsync()
		{
			return System.Threading.Tasks.Task.FromResult(DependencyStatus.Available);
		}
	}
}
