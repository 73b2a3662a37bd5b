/*
 * Holds a summary of one saved game: state version, farm level and name, experience, last play and
 * last resolve times, and player and local ids. It moves that summary between cloud key-value
 * storage (fromKeyValueStorage and Persist), the binary state stream (WriteState and ReadState)
 * and the live game (fromCurrentState). The private constructor means instances come only from
 * these factories and MigrateCurrentToCloud. WriteState and ReadState must keep the same field
 * order.
 */
using UnityEngine;
using System;
using VoxelBusters.NativePlugins;

public class SavedStateMetadata : SerializableObject
{
    private SavedStateMetadata()
    {
    }

    public static SavedStateMetadata fromKeyValueStorage(CloudServices storage)
    {
        var result = new SavedStateMetadata();
        // The cloud stores version and level as longs, and the casts narrow them back to int.
        result.version = (int)storage.GetLong("version");
        result.farmLevel = (int)storage.GetLong("farmLevel");
        result.experience = storage.GetLong("experience");
        result.experienceToNextLevel = storage.GetLong("experienceToNextLevel");
        result.farmName = storage.GetString("farmName");
        // Math.Max turns a negative stored tick count into 0, since DateTime rejects negative
        // ticks; 0 then makes isEmpty true.
        result.lastPlay = new DateTime(Math.Max(0, CloudServicesEditorFix.GetLongSafe(storage, "lastPlay")));
        // This is read from the same "lastPlay" key, and Persist writes no separate key for it, so
        // both times start equal after a cloud load.
        result.lastResolvedStateTime = new DateTime(Math.Max(0, CloudServicesEditorFix.GetLongSafe(storage, "lastPlay")));
        result.playerId = storage.GetString("playerId");
        result.localId = storage.GetString("localId");
        return result;
    }

    public int version { get; private set; }

    public string playerId { get; private set; }

    public string localId { get; private set; }

    public int farmLevel { get; private set; }

    public long experience { get; private set; }

    public long experienceToNextLevel { get; private set; }

    public string farmName { get; private set; }

    public DateTime lastPlay { get; private set; }

    public DateTime lastResolvedStateTime { get; set; }

	public bool isEmpty
	{
		get
		{
			// True for objects from the bare constructor, such as the fallback in
			// fromCurrentState, and for cloud entries with no stored lastPlay.
			return lastPlay.Ticks == 0;
		}
	}

    /// <summary>
    /// Common metadata constructor which collects metadata from the current state in the game
    /// controller
    /// </summary>
    public static SavedStateMetadata fromCurrentState()
    {
         if (GameController.isStateLoaded)
         {
            var serializer = GameController.serializer;
            // Without a serializer this is MinValue, whose Ticks are 0, so the replacement below
            // applies.
            var lastSaved = serializer != null ? serializer.lastSaveTime : System.DateTime.MinValue;
            // First run never saved the state!
            if (lastSaved.Ticks == 0)
            {
               // A state that was never saved reports the current time as its last play, so it is
               // not isEmpty.
               lastSaved = Utils.CurrentTime();
            }

            var lastResolve = System.DateTime.MinValue;
            var lastSavedState = serializer != null ? serializer.lastSavedStateMetadata : null;
            if (lastSavedState != null)
            {
               // The resolve time is carried over from the last saved metadata rather than reset.
               lastResolve = lastSavedState.lastResolvedStateTime;
            }

            var result = new SavedStateMetadata();
            result.version = Utils.GetCurrentStateVersion();
            result.farmLevel = GameController.farmLevel;
            result.experience = GameController.farmLevelController.experience;
            result.experienceToNextLevel = GameController.farmLevelController.experienceForNextLevel;
            result.farmName = GameController.farmName;
            result.lastPlay = lastSaved;
            result.lastResolvedStateTime = lastResolve;
            result.playerId = GameController.playerManager.playerId;
            result.localId = GameController.playerManager.localId;
            return result;
         }

         // Called at the init stages. Supported for cloud metadata.
         return new SavedStateMetadata();
    }

    public static SavedStateMetadata fromStateReader(StateReader reader)
    {
        var result = new SavedStateMetadata();
        result.ReadState(reader);
        return result;
    }

    public void Persist(CloudServices storage)
    {
        // Level and version are widened to long for SetLong; lastResolvedStateTime is not
        // persisted to the cloud.
        storage.SetLong("version", version);
        storage.SetString("farmName", farmName);
        storage.SetLong("farmLevel", farmLevel);
        storage.SetLong("experience", experience);
        storage.SetLong("experienceToNextLevel", experienceToNextLevel);
        CloudServicesEditorFix.SetLongSafe(storage, "lastPlay", lastPlay.Ticks);
        storage.SetString("playerId", playerId);
        storage.SetString("localId", localId);
    }

    /// <summary>
    /// The version is not written; ReadState takes it from reader.version, which comes from the
    /// state header.
    /// </summary>
    public void WriteState(ES2Writer writer)
    {
        writer.Write<string>(farmName);
        writer.Write<int>(farmLevel);
        writer.Write<long>(experience);
        writer.Write<long>(experienceToNextLevel);
        writer.Write<long>(lastPlay.Ticks);
        writer.Write<string>(playerId);
        writer.Write<string>(localId);
        // Written last so that streams from before version 1010, which end before this field,
        // still read correctly.
        writer.Write<long>(lastResolvedStateTime.Ticks);
    }

    public void ReadState(StateReader reader)
    {
        version = reader.version;
        farmName = reader.Read<string>();
        farmLevel = reader.Read<int>();
        experience = reader.Read<long>();
        experienceToNextLevel = reader.Read<long>();
        lastPlay = new System.DateTime(reader.Read<long>());
        playerId = reader.Read<string>();
        localId = reader.Read<string>();
        // States older than 1010 lack this field and get 0 ticks; a 1005 state therefore reads no
        // extra long.
        lastResolvedStateTime = new System.DateTime(reader.ReadAfterVersion<long>(1010, 0));
    }

    /// <summary>
    /// Migrate game information (except player and local ids, which are preserved for consistency)
    /// Usually used when migrating from the cloud to local storage, or reverse
    /// </summary>
    public static SavedStateMetadata MigrateCurrentToCloud(SavedStateMetadata current, SavedStateMetadata cloud)
    {
        // Game progress comes from cloud, while playerId and localId come from current.
        var result = new SavedStateMetadata();
        result.version = cloud.version;
        result.playerId = current.playerId;
        result.localId = current.localId;
        result.farmLevel = cloud.farmLevel;
        result.experience = cloud.experience;
        result.experienceToNextLevel = cloud.experienceToNextLevel;
        result.farmName = cloud.farmName;
        result.lastPlay = cloud.lastPlay;
        result.lastResolvedStateTime = cloud.lastResolvedStateTime;
        return result;
    }
}
