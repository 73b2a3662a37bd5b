// Stand-in for VoxelBusters cloud key-value storage (VoxelBusters.NativePlugins): no cloud account here, initialising and synchronising fail and nothing is stored.
namespace VoxelBusters.NativePlugins
{
	public enum eCloudDataStoreValueChangeReason { SYNC, QUOTA_EXCEEDED, EXTERNAL_CHANGE, UNKNOWN }

	public class CloudServices
	{
		public delegate void KeyValueStoreDidSynchronise(bool success);
		public delegate void KeyValueStoreDidChangeExternally(eCloudDataStoreValueChangeReason reason, string[] changedKeys);

		public static event KeyValueStoreDidSynchronise KeyValueStoreDidSynchroniseEvent;
		public static event KeyValueStoreDidChangeExternally KeyValueStoreDidChangeExternallyEvent;

		public virtual bool IsInitialised() { return false; }

		public virtual void Initialise() { Synchronise(); }

		public virtual bool Synchronise()
		{
			if (KeyValueStoreDidSynchroniseEvent != null)
				KeyValueStoreDidSynchroniseEvent(false);
			return false;
		}

		public virtual string GetString(string key) { return null; }
		public virtual void SetString(string key, string value) { }
		public virtual long GetLong(string key) { return 0L; }
		public virtual void SetLong(string key, long value) { }
		public virtual void RemoveKey(string key) { }
	}
}
