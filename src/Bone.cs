/*
 * A common-tier dog toy whose play runs through FetchPlayController.
 */
using System;

public class Bone : DogToy, CollectibleCommon {
    public override Type GetControllerType() { return typeof(FetchPlayController); }
}
