// Stand-in for VoxelBusters device utilities (VoxelBusters.NativePlugins.Utility): bundle id and version from the player settings (Application.identifier, Application.version).
namespace VoxelBusters.NativePlugins
{
	public class Utility
	{
		public string GetBundleIdentifier() { return UnityEngine.Application.identifier; }
		public string GetBundleVersion() { return UnityEngine.Application.version; }

		// No app icon here to carry a badge.
		public void SetApplicationIconBadgeNumber(int badgeNumber) { }
	}
}
