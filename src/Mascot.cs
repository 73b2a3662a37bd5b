/*
 * A dog toy, also a CollectibleUnique, that reports FetchPlayController as its controller type.
 */
using System;

public class Mascot : DogToy, CollectibleUnique {
    public override Type GetControllerType() { return typeof(FetchPlayController); }
}
