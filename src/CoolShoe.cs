/*
 * A rare-tier dog toy whose play runs through FetchPlayController.
 */
using System;

public class CoolShoe : DogToy, CollectibleRare {
    public override Type GetControllerType() { return typeof(FetchPlayController); }
}
