/*
 * Binds a storage building to the decorations storage and adds nothing else.
 */
using UnityEngine;

public class DecorationsStorage : StorageBuilding {
    public override Storage GetStorage() {
        return Storage.decorationsStorage;
    }
}
