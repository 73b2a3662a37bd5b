using System;

public class CollectiblesStorage : StorageBuilding {
    /// <summary>
    /// The product types kept in the collectibles storage.
    /// </summary>
    public static Type[] COLLECTIBLES_CATEGORIES = new Type[] { typeof(BuildingCollectible), typeof(Glasses), typeof(Hat), typeof(Toy) };

    public override Storage GetStorage() {
        return Storage.collectibles;
    }

    public static int GetCollectiblesWaitingForAction(Type type) {
        // Counts items of this type still waiting to be revealed or collected.
        return Storage.collectibles.GetMetadataCount(type, Storage.Metadata.WAITING_FOR_REVEAL | Storage.Metadata.WAITING_FOR_COLLECT);
    }
}
