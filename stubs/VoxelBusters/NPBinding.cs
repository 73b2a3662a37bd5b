// Stand-in for VoxelBusters Cross Platform Native Plugins (global NPBinding): the entry point to the plug-in's services.
using VoxelBusters.NativePlugins;

public static class NPBinding
{
	static readonly NotificationService _notificationService = new NotificationService();
	static readonly GameServices _gameServices = new GameServices();
	static readonly CloudServices _cloudServices = new CloudServices();
	static readonly Utility _utility = new Utility();

	public static NotificationService NotificationService { get { return _notificationService; } }
	public static GameServices GameServices { get { return _gameServices; } }
	public static CloudServices CloudServices { get { return _cloudServices; } }
	public static Utility Utility { get { return _utility; } }
}
